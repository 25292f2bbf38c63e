/// <summary>
/// Pairs dialogue with an optional actor; ToLine gives "actor: dialogue", or just the dialogue when
/// actor is null or empty.
/// </summary>
public static class InkleTranslator{
    public struct TermDialogue {
        public string term;

        public string actor;
        public string dialogue;

        public string ToLine() {
            if (string.IsNullOrEmpty(actor)) {
                return dialogue;
            } else {
                return actor + ": " + dialogue;
            }
        }
    }
}
