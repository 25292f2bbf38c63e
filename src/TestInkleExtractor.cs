/*
 * Loads a compiled Ink story from the JSON asset at Start and logs an indented text dump of its
 * runtime content tree. DumpObject dispatches by type, and DumpContainer recurses into it with
 * depth plus one, so each nesting level adds a tab.
 */
using Ink.Runtime;
using System.Text;
using UnityEngine;
using Object = Ink.Runtime.Object;

public class TestInkleExtractor : MonoBehaviour
{
    public TextAsset jsonAsset;
    private Story story;
    void Start()
    {
        story = new Story(jsonAsset.text);


        StringBuilder sb = new StringBuilder();
        DumpObject(this.story.mainContentContainer, sb);
        Debug.Log(sb);
    }

    private void AppendTab(StringBuilder sb, int count)
    {
        for (int i = 0; i < count; i++)
        {
            sb.Append('\t');
        }
    }

    void DumpObject(Object obj, StringBuilder sb, int depth = 0)
    {
        switch(obj)
        {
            case Value value:
                DumpValue(value, sb);
                break;
            case Container container:
                DumpContainer(container, sb, depth);
                break;
            default:
                sb.AppendLine(obj.ToString());
                break;
        }
    }

    void DumpValue(Value value, StringBuilder sb)
    {
        // Whitespace-only values are left out, but the line is still ended so the next entry
        // starts fresh.
        if(!string.IsNullOrWhiteSpace(value.ToString()))
        {
            sb.Append(value.ToString());
        }
        sb.AppendLine();
    }

    void DumpContainer(Container container, StringBuilder sb, int depth = 0)
    {
        sb.Append(container.name);
        sb.AppendLine();

        // For example, a container named knot holding the value hi at depth 0 writes knot, then a
        // tab and 0: hi.
        for (int i = 0; i < container.content.Count; i++)
        {
            AppendTab(sb, depth + 1);
            sb.Append(i);
            sb.Append(": ");
            DumpObject(container.content[i], sb, depth + 1);
        }

        // Named-only entries follow the indexed ones, labelled by key instead of index.
        var orderContnet = container.namedOnlyContent;

        if(orderContnet != null)
        {
            foreach( var (key, val ) in orderContnet )
            {
                AppendTab(sb, depth + 1);
                sb.Append(key);
                sb.Append(": ");
                DumpObject(val, sb, depth + 1);
            }
        }
    }
}
