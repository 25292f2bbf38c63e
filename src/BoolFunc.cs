/// <summary>
/// A parameterless predicate, held as a delegate field by DelegateField.
/// </summary>
public delegate bool BoolFunc();
