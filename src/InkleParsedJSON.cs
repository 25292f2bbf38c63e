/*
 * Serializes a parsed Ink object tree into nested JSON arrays. ToJson puts a fresh Writer in the
 * static field and calls WriteObjectAll, which opens an array per node and lets WriteObject add
 * the typeName and type-specific fields. It then recurses into each child, so the child's array
 * nests inside the parent's. All Write methods share that one writer, so they work only after
 * ToJson has set it, and one serialization must finish before the next starts.
 */
using Ink.Runtime;
using Ink.Runtime.SimpleJson;

using Object = Ink.Parsed.Object;
using Tag = Ink.Parsed.Tag;
using Text = Ink.Parsed.Text;
using VariableReference = Ink.Parsed.VariableReference;


public static class InkleParsedJSON
{
    static Writer writer;

    public static string ToJson(Object obj)
    {
        writer = new Ink.Runtime.SimpleJson.Writer();
        WriteObjectAll(obj);
        return writer.ToString();
    }

    /// <summary>
    /// For example, a childless Text node with text "hi" becomes [typeName, "hi"], and a node with
    /// two children becomes [typeName, ..., [child1], [child2]].
    /// </summary>
    public static void WriteObjectAll(Object obj)
    {
        writer.WriteArrayStart();
        WriteObject(obj);
        if (obj.content != null)
        {
            foreach (var child in obj.content)
            {
                WriteObjectAll(child);
            }
        }
        writer.WriteArrayEnd();
    }

    public static void WriteObject(Ink.Parsed.Object obj)
    {
        writer.Write(obj.typeName);
        // Type patterns are tried in order, so an object matching several cases gets only the
        // first one's fields; types matching none get just their typeName.
        switch(obj)
        {
            case Text t:
                WriteText(t);
                break;
            case Ink.Parsed.Divert t:
                WriteDivert(t);
                break;
            case Ink.Parsed.Sequence t:
                WriteSequence(t);
                break;
            case Ink.Parsed.FlowBase t:
                WriteFlowBase(t);
                break;
            case Ink.Parsed.Weave t:
                WriteWeave(t);
                break;
            case Ink.Parsed.Gather t:
                WriteGather(t);
                break;
            case Ink.Parsed.Choice t:
                WriteChoice(t);
                break;
            case Ink.Parsed.Expression t:
                WriteExpression(t);
                break;
            case Ink.Parsed.VariableAssignment t:
                WriteVariableAssignment(t);
                break;
            case Ink.Parsed.ConditionalSingleBranch t:
                WriteConditionalSingleBranch(t);
                break;
            case Ink.Parsed.Tag t:
                WriteTag(t);
                break;
        }
    }

    public static void WriteExpression(Ink.Parsed.Expression expression)
    {
        // Only VariableReference adds a field; any other expression is written as its typeName
        // alone.
        switch(expression)
        {
            case VariableReference v:
                WriteVariableReference(v);
                break;
        }
    }

    public static void WriteText(Text obj)
    {
        writer.Write(obj.text);
    }

    public static void WriteTag(Tag obj)
    {
        // Only the isStart flag is written.
        writer.Write(obj.isStart);
    }

    public static void WriteDivert(Ink.Parsed.Divert obj)
    {
        // Divert details go into a JSON object inside the node's array; the target path is written
        // in its string form.
        writer.WriteObjectStart();
        writer.WriteProperty("target", obj.target.ToString());
        writer.WriteProperty("isFunctionCall", obj.isFunctionCall);
        writer.WriteProperty("isEmpty", obj.isEmpty);
        writer.WriteProperty("isTunnel", obj.isTunnel);
        writer.WriteProperty("isThread", obj.isThread);
        writer.WriteObjectEnd();
    }

    public static void WriteSequence(Ink.Parsed.Sequence obj)
    {
        writer.Write(obj.sequenceType.ToString());
    }

    public static void WriteFlowBase(Ink.Parsed.FlowBase obj)
    {
        if(obj.identifier != null)
        {
            writer.Write(obj.identifier.ToString());
        }
    }

    public static void WriteWeave(Ink.Parsed.Weave obj)
    {
        writer.Write(obj.baseIndentIndex);
    }

    public static void WriteGather(Ink.Parsed.Gather obj)
    {
        // A missing identifier is skipped, not written as null, so positions shift: a named gather
        // at depth 2 gives [typeName, name, 2, ...] and an unnamed one gives [typeName, 2, ...].
        if (obj.identifier != null)
        {
            writer.Write(obj.identifier.ToString());
        }
        writer.Write(obj.indentationDepth);
    }

    public static void WriteChoice(Ink.Parsed.Choice obj)
    {
        if (obj.identifier != null)
        {
            writer.Write(obj.identifier.ToString());
        }
        writer.Write(obj.indentationDepth);
    }

    public static void WriteVariableAssignment(Ink.Parsed.VariableAssignment obj)
    {
        writer.Write(obj.variableIdentifier.ToString());
    }

    public static void WriteVariableReference(Ink.Parsed.VariableReference obj)
    {
        writer.Write(obj.identifier.ToString());
    }

    public static void WriteConditionalSingleBranch(Ink.Parsed.ConditionalSingleBranch obj)
    {
        // The branch flags are written as one JSON object rather than as separate array items.
        writer.WriteObjectStart();
        writer.WriteProperty("isInline", obj.isInline);
        writer.WriteProperty("isTrueBranch", obj.isTrueBranch);
        writer.WriteProperty("isElse", obj.isElse);
        writer.WriteObjectEnd();
    }
}
