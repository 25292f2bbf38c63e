/*
 * Walks a parsed ink story tree and writes it back out as ink-like source text, one Line record
 * per output line, so that the text of each line can be passed through an optional translation
 * callback. The constructor starts the walk at the story. DumpObject and DumpExpression dispatch
 * on node type to the Dump methods, which emit fragments through AddString. AddString splits each
 * line into alternating segments of markup and inline text and routes tag text to its own buffer;
 * AddLine then closes the line, applies the callback, records the Line and appends its rendered
 * form to the whole-document text. Shared state decides where tabs, tildes, braces and line breaks
 * go: the indentation depth, the inline-text and in-tag flags, and the look-ahead object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Ink.Parsed;
using UnityEngine;

/// <summary>
/// Runs the whole conversion in its constructor; results are read afterwards from lines and
/// allText.
/// </summary>
public class CustomInkleParser {
    //this can produce invalid ink, don't use it for anything other than translation
    public List<Line> lines { get; private set; } = new List<Line>();
    public Story story {get; private set;}
    /// <summary>
    /// Optional; when set, it receives each finished Line, and its return value is what gets stored
    /// in lines and written to allText.
    /// </summary>
    public Func<Line, Line> translateFunc {get; private set;}
    
    /// <summary>
    /// Current nesting depth; AddTab writes this many tabs at the start of a line, and DumpWeave
    /// raises it for its body.
    /// </summary>
    int indentation = 0;
    /// <summary>
    /// Segment kind of the text now in lineSb; AddString compares it with isInlineText to detect a
    /// switch between markup and text segments.
    /// </summary>
    bool isLastInlineText = false;
    
    /// <summary>
    /// Accumulates the rendered form of every finished line; it is copied into allText once the
    /// walk ends.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Collects the characters written while a tag is open; its trimmed content becomes one tag of
    /// the current line.
    /// </summary>
    StringBuilder tagSb = new StringBuilder();
    /// <summary>
    /// Holds the segment being built for the current line until the segment kind changes or the
    /// line ends.
    /// </summary>
    StringBuilder lineSb = new StringBuilder();
    
    public string allText {get; private set;}
    /// <summary>
    /// True right after a line is closed, so the first AddTab of the next line writes the
    /// indentation and later calls on the same line write nothing.
    /// </summary>
    bool recentlyAddLine = true;
    
    /// <summary>
    /// Finished segments of the current line, alternating markup and inline text and starting with
    /// markup, so odd indexes hold inline text.
    /// </summary>
    List<string> currentLines = new List<string>();
    /// <summary>
    /// Tags gathered for the current line, stored without their '#'; ToLine adds it back.
    /// </summary>
    List<string> currentLineTags = new List<string>();
    
    /// <summary>
    /// Set while ink text is being written. Expressions written in this state are wrapped in braces
    /// and get no tilde or line break of their own. It is cleared by AddLine, by glue and by a
    /// closing tag.
    /// </summary>
    bool isInlineText = false;
    /// <summary>
    /// While true, AddString sends everything to tagSb instead of to the line.
    /// </summary>
    bool isInTag = false;
    
    /// <summary>
    /// The item after the one DumpWeave is now writing, or null at the end of the weave; the
    /// line-break and divert predicates look ahead with it.
    /// </summary>
    Ink.Parsed.Object nextObject;
    
    /// <summary>
    /// Expression kinds that are wrapped in parentheses when nested inside another expression.
    /// </summary>
    List<Type> guardedExpression = new List<Type> {
        typeof(BinaryExpression),
        typeof(MultipleConditionExpression)
    };
    
    /// <summary>
    /// Statement kinds written with a leading tilde when they are not inside text; see NeedTilde.
    /// </summary>
    List<Type> codeObject = new List<Type> {
        typeof(Expression),
        typeof(Return),
        typeof(VariableAssignment)
    };
    
    /// <summary>
    /// Kinds that end their line after being written, unless the next item is itself a line break.
    /// </summary>
    List<Type> newlineObject = new List<Type> {
        typeof(Expression),
        typeof(Return),
        typeof(VariableAssignment),
        typeof(ConstantDeclaration)
    };
    
    /// <summary>
    /// Choices and gathers are indented one level less than the weave body they sit in.
    /// </summary>
    List<Type> choiceGatherObject = new List<Type> {
        typeof(Choice),
        typeof(Gather)
    };
    
    List<Type> divertTunnelObject = new List<Type> {
        typeof(Divert),
        typeof(TunnelOnwards)
    };
    
    /// <summary>
    /// One output line: its segments, its tags, and the knot and stitch it was written under (null
    /// before any knot or stitch).
    /// </summary>
    public struct Line {
        public List<string> texts;
        public List<string> tags;
        public string knot;
        public string stitch;
        
        /// <summary>
        /// Joins the segments with no separator, then a space and each tag as '#tag'. For example,
        /// a tab and Hello with the tag happy give a tab, "Hello #happy" and a newline; with no
        /// tags the line ends in a single space.
        /// </summary>
        public string ToLine() {
            return string.Join("", texts) + " " +
                   string.Join(" ", tags.Select(tag => "#" + tag)) + "\n";
        }
        
        /// <summary>
        /// Returns only the odd-indexed segments, which are the inline text pieces; for a line
        /// built from a tab and then Hello, that is just Hello.
        /// </summary>
        public IEnumerable<string> GetContentTexts() => texts.Where((item, index) => index % 2 != 0);
    }

    /// <summary>
    /// Knot and stitch names copied into each Line; starting a new knot clears the stitch.
    /// </summary>
    private string currentKnot = null;
    private string currentStitch = null;
    
    /// <summary>
    /// The whole walk happens here, so lines and allText are complete when construction returns.
    /// </summary>
    public CustomInkleParser(Story story, Func<Line, Line> translateFunc = null) {
        this.story = story;
        this.translateFunc = translateFunc;
        DumpObject(story);
        allText = sb.ToString();
    }
    
    /// <summary>
    /// Routes a fragment: tag text goes to tagSb, and a bare newline is dropped because line breaks
    /// come only from AddLine and ToLine. When the segment kind has changed since the last
    /// fragment, the pending segment is pushed first, even if it is empty, which keeps the
    /// markup/text alternation of currentLines. Example: a tab written as markup and then Hello as
    /// text leave the tab in currentLines and Hello in lineSb.
    /// </summary>
    void AddString(string str) {
        if (isInTag) {
            tagSb.Append(str);
        } else if (str != "\n") {
            if (isLastInlineText != isInlineText) {
                currentLines.Add(lineSb.ToString());
                lineSb.Clear();
                isLastInlineText = isInlineText;
            }
            lineSb.Append(str);
        }
    }
    
    /// <summary>
    /// Closes the current line. The pending segment is kept only if it is non-empty, the segment
    /// and tag lists are copied into a new Line, and all per-line buffers and flags are reset for
    /// the next line.
    /// </summary>
    void AddLine() {
        AddString("\n");

        var currentLine = lineSb.ToString();
        if (!string.IsNullOrEmpty(currentLine)) {
            currentLines.Add(currentLine);
        }

        isLastInlineText = false;
        isInlineText = false;
        recentlyAddLine = true;

        // Copies are taken because the source lists are cleared below and reused for the next
        // line.
        var newLine = new Line {
            texts = new List<string>(currentLines),
            tags = new List<string>(currentLineTags),
            knot = currentKnot,
            stitch = currentStitch
        };

        // The callback sees the Line before it is stored, and its result replaces it in both lines
        // and allText.
        if (translateFunc != null) {
            newLine = translateFunc(newLine);
        }

        this.lines.Add(newLine);

        lineSb.Clear();
        currentLines.Clear();
        currentLineTags.Clear();
        tagSb.Clear();

        sb.Append(newLine.ToLine());
    }
    
    /// <summary>
    /// Indents only at the start of a line; any later call before the next AddLine does nothing.
    /// </summary>
    void AddTab() {
        if (recentlyAddLine) {
            recentlyAddLine = false;
            AppendTab(indentation);
        }
    }
    
    void AddIndent() {
        indentation += 1;
    }
    
    void RemoveIndent() {
        indentation -= 1;
    }
    
    /// <summary>
    /// Writes tabs unconditionally into the current segment; it is used both for indentation and as
    /// the separator after choice, gather and sequence markers.
    /// </summary>
    void AppendTab(int count) {
        AddString(new string('\t', count));
    }
    
    /// <summary>
    /// Calls dumpFunc for each item and writes separator between items, never before the first or
    /// after the last; an empty list writes nothing.
    /// </summary>
    void DumpListObj<T>(List<T> list, string separator, Action<T> dumpFunc) {
        var isFirst = true;
        foreach (var item in list) {
            if (!isFirst) AddString(separator);
            dumpFunc(item);
            isFirst = false;
        }
    }
    
    /// <summary>
    /// Single-argument overload, so DumpObject can be passed as an Action to DumpListObj; the walk
    /// starts here.
    /// </summary>
    void DumpObject(Ink.Parsed.Object obj) {
        DumpObject(obj, false);
    }
    
    /// <summary>
    /// Dispatches on node type. Unknown types are written as their type name and ToString, then
    /// each child goes on its own indented line, or is separated by spaces when inline.
    /// </summary>
    void DumpObject(Ink.Parsed.Object obj, bool isInline = false) {
        switch (obj) {
            case Glue glue:
                DumpGlue(glue);
                break;
            case Text text:
                DumpText(text);
                break;
            case Sequence sequence:
                DumpSequence(sequence);
                break;
            case Story story:
                DumpStory(story);
                break;
            case Knot knot:
                DumpKnot(knot);
                break;
            case Stitch stitch:
                DumpStitch(stitch);
                break;
            case Weave weave:
                DumpWeave(weave, isInline);
                break;
            case Divert divert:
                DumpDivert(divert);
                break;
            case TunnelOnwards tunnelOnwards:
                DumpTunnelOnwards(tunnelOnwards);
                break;
            case Gather gather:
                DumpGather(gather);
                break;
            case Ink.Parsed.Expression expression:
                DumpExpression(expression);
                break;
            case Return returnObj:
                DumpReturn(returnObj);
                break;
            case VariableAssignment variableAssignment:
                DumpVariableAssignment(variableAssignment);
                break;
            case ConstantDeclaration constantDeclaration:
                DumpConstantDeclaration(constantDeclaration);
                break;
            case ListDefinition listDefinition:
                DumpListDefinition(listDefinition);
                break;
            case ListElementDefinition listElementDefinition:
                DumpListElementDefinition(listElementDefinition);
                break;
            case Conditional conditional:
                DumpConditional(conditional);
                break;
            case ContentList contentList:
                DumpContentList(contentList);
                break;
            case Choice choice:
                DumpChoice(choice);
                break;
            case Tag tag:
                DumpTag(tag);
                break;
            default:
                AddString(obj.typeName);
                AddString(": ");
                AddString(obj.ToString());
                if (!isInline) AddLine(); else AddString(" ");
            
                if (obj.content != null) {
                    AddIndent();
                    foreach (var child in obj.content) {
                        if (!isInline) AddTab();

                        DumpObject(child, isInline);
                        if (!isInline) AddLine(); else AddString(" ");
                    }
                    RemoveIndent();
                }
                break;
        }
    }
    
    /// <summary>
    /// Only nested BinaryExpression and MultipleConditionExpression nodes get parentheses. Because
    /// every operand of a binary expression is nested, a + (b * c) is written with its parentheses,
    /// and a left-nested a + b + c is written as (a + b) + c.
    /// </summary>
    bool NeedParenthesis(Ink.Parsed.Expression expression, bool topLevel) {
        return (!topLevel && guardedExpression.Exists(type => type.IsInstanceOfType(expression)) == true);
    }
    
    /// <summary>
    /// Single-argument overload usable as an Action, as with divert arguments in DumpListObj; it
    /// treats the expression as top level.
    /// </summary>
    void DumpExpression(Ink.Parsed.Expression expression) {
        DumpExpression(expression, true);
    }
    
    /// <summary>
    /// Writes one expression, wrapped in parentheses when NeedParenthesis says so; unknown
    /// expression kinds are written as their type name only.
    /// </summary>
    void DumpExpression(Ink.Parsed.Expression expression, bool topLevel = true) {
        var needParenthesis = NeedParenthesis(expression, topLevel);
        if (needParenthesis) AddString("(");
        switch (expression) {
            case BinaryExpression binaryExpression:
                DumpBinaryExpression(binaryExpression);
                break;
            case UnaryExpression unaryExpression:
                DumpUnaryExpression(unaryExpression);
                break;
            case IncDecExpression incDecExpression:
                DumpIncDecExpression(incDecExpression);
                break;
            case MultipleConditionExpression multipleConditionExpression:
                DumpMultipleConditionExpression(multipleConditionExpression);
                break;
            case VariableReference variableReference:
                DumpVariableReference(variableReference);
                break;
            case Number number:
                DumpNumber(number);
                break;
            case FunctionCall functionCall:
                DumpFunctionCall(functionCall);
                break;
            case List list:
                DumpList(list);
                break;
            case DivertTarget divertTarget:
                DumpDivertTarget(divertTarget);
                break;
            default:
                AddString(expression.typeName);
                break;
        }
        if (needParenthesis) AddString(")");
    }
    
    void DumpIdentifier(Identifier identifier) {
        AddString(identifier.name);
    }

    /// <summary>
    /// Null, whitespace-only text, and content lists that have no content or whose items are all
    /// empty count as empty; any other node counts as non-empty.
    /// </summary>
    bool IsEmpty(Ink.Parsed.Object obj) {
        if (obj == null) return true;
        switch (obj) {
            case Text text:
                return string.IsNullOrWhiteSpace(text.text);
            case ContentList contentList: {
                if (contentList.content == null) return true;
                var empty = true;
                foreach (var item in contentList.content) {
                    if (IsEmpty(item) == false) {
                        empty = false;
                        break;
                    }
                }
                return empty;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches only a text node consisting of exactly one newline.
    /// </summary>
    bool IsNewLine(Ink.Parsed.Object obj) {
        return obj is Text text && text.text == "\n";
    }
    
    /// <summary>
    /// Decides whether a node needs block layout. Text containing a newline, block conditionals
    /// (judged by the first branch) and any flow are multiline. Choices never are, even if their
    /// content has newlines. Other nodes are multiline if any child is.
    /// </summary>
    bool IsMultiline(Ink.Parsed.Object obj) {
        switch (obj) {
            case Ink.Parsed.Text text:
                return text.text.Contains('\n');
            case Conditional conditional:
                return !conditional.branches[0].isInline;
            case FlowBase _:
                return true;
            case Choice _:
                return false;
            default:
                if (obj?.content != null) {
                    var isMultiline = false;
                    foreach (var child in obj.content) {
                        if (IsMultiline(child)) {
                            isMultiline = true;
                            break;
                        }
                    }
                    return isMultiline;
                }
                break;
        }
        return false;
    }
    
    /// <summary>
    /// Glue is written as markup, so it falls outside the text segments that GetContentTexts
    /// returns.
    /// </summary>
    void DumpGlue(Glue glue) {
        isInlineText = false;
        AddString("<>");
    }
    
    /// <summary>
    /// Text ending in a newline ends the current line, and its characters are not written; other
    /// text is written as an inline text segment.
    /// </summary>
    void DumpText(Text text) {
        if (text.text.EndsWith('\n')) {
            AddLine();
        } else {
            isInlineText = true;
            AddString(text.text);
        }
    }
    
    /// <summary>
    /// Inline sequences use the symbol prefixes &amp;, ~ and !, and stopping sequences have none;
    /// block sequences use the keyword form, with stopping as the default.
    /// </summary>
    string SequenceModifier(SequenceType sequenceType, bool isInline = false) {
        if (isInline) {
            switch (sequenceType) {
                case SequenceType.Cycle:
                    return "&";
                case SequenceType.Shuffle:
                    return "~";
                case SequenceType.Once:
                    return "!";
                default:
                    return "";
            }
        } else {
            switch (sequenceType) {
                case SequenceType.Cycle:
                    return "cycle";
                case SequenceType.Shuffle:
                    return "shuffle";
                case SequenceType.Once:
                    return "once";
                default:
                    return "stopping";
            }
        }
    }
    
    /// <summary>
    /// Chooses, based on IsMultiline, between the inline form such as {&amp;a|b|c} and the block
    /// form with one '-' element per line.
    /// </summary>
    void DumpSequence(Sequence sequence) {
        if (!IsMultiline(sequence)) {
            AddString("{");
            AddString(SequenceModifier(sequence.sequenceType, true));
            // Elements are written inline and separated by '|'.
            DumpListObj(
                sequence.sequenceElements, "|",
                item => DumpObject(item, true)
            );
            AddString("}");
        } else {
            AddTab(); AddString("{ ");
            AddString(SequenceModifier(sequence.sequenceType, false));
            AddString(": "); AddLine();

            // A ContentList element is written as an empty '-' line. A Weave element loses its
            // first item before being written, which changes the parsed story in place. Other
            // element types write only the dash.
            foreach (var element in sequence.sequenceElements) {
                AddTab(); AddString("-"); AppendTab(1);
                switch (element) {
                    case ContentList _:
                        AddLine();
                        break;
                    case Weave weave:
                        weave.content.RemoveAt(0);
                        DumpStatement(weave);
                        break;
                }
            }
            
            AddTab(); AddString("}");
        }
    }
   
    /// <summary>
    /// Top-level content is written in order with no separator.
    /// </summary>
    void DumpStory(Story story) {
        DumpListObj(story.content, "", DumpObject);
    }

    /// <summary>
    /// Writes a flow parameter, prefixed with ref when it is passed by reference.
    /// </summary>
    void DumpArgument(FlowBase.Argument argument) {
        if (argument.isByReference)
            AddString("ref ");
        DumpIdentifier(argument.identifier);
    }
    
    /// <summary>
    /// Writes a header such as === function name(a, ref b) === on its own line, then the knot's
    /// content. Recording the knot name first labels every Line written inside it, and clearing the
    /// stitch makes lines before the first stitch carry only the knot.
    /// </summary>
    void DumpKnot(Knot knot) {
        currentKnot = knot.identifier.ToString();
        currentStitch = null;
        AddString("=== ");
        if (knot.isFunction) {
            AddString("function ");
        }
        DumpIdentifier(knot.identifier);
        if (knot.hasParameters) {
            AddString("(");
            DumpListObj(knot.arguments, ", ", DumpArgument);
            AddString(")");
        }
        AddString(" ==="); AddLine();
        DumpListObj(knot.content, "", DumpObject);
    }
    
    /// <summary>
    /// Works like DumpKnot but with a single = header; lines written after it carry this stitch
    /// name until the next stitch or knot.
    /// </summary>
    void DumpStitch(Stitch stitch) {
        currentStitch = stitch.identifier.ToString();
        AddString("= ");
        if (stitch.isFunction) {
            AddString("function ");
        }
        DumpIdentifier(stitch.identifier);
        if (stitch.hasParameters) {
            AddString("(");
            DumpListObj(stitch.arguments, ", ", DumpArgument);
            AddString(")");
        }
        AddLine();
        DumpListObj(stitch.content, "", DumpObject);
    }
    
    /// <summary>
    /// Code statements get a ~ prefix, except global VAR and LIST declarations; CONST is not in
    /// codeObject, so it never gets one.
    /// </summary>
    bool NeedTilde(Ink.Parsed.Object obj) {
        if (obj is VariableAssignment variableAssignment && variableAssignment.isGlobalDeclaration) return false;
        return codeObject.Exists(type => type.IsInstanceOfType(obj));
    }

    /// <summary>
    /// True for the last divert or tunnel-onwards in a run, so a chain such as -&gt; a -&gt; b
    /// stays on one line and only its end breaks it; function-call diverts do not count.
    /// </summary>
    bool IsLastDivert(Ink.Parsed.Object obj) {
        return IsDivertTunnel(obj) && !IsDivertTunnel(nextObject);
    }

    /// <summary>
    /// A gather ends its line when it is labelled or when what follows is multiline or another
    /// choice or gather; otherwise its content follows on the same line.
    /// </summary>
    bool IsGatherNeedNewLine(Ink.Parsed.Object obj) {
        return obj is Gather gather && 
            (gather.identifier != null || IsMultiline(nextObject) || IsChoiceGather(nextObject));
    }

    /// <summary>
    /// Only a closing tag that is not followed by another tag ends the line, so consecutive tags
    /// stay together.
    /// </summary>
    bool IsTagNeedNewLine(Ink.Parsed.Object obj) {
        return obj is Tag tag && (tag.isStart == false && !(nextObject is Tag));
    }

    /// <summary>
    /// Returns false whenever the next item is a bare newline text, because DumpText will close the
    /// line for it and a second AddLine would add an empty Line.
    /// </summary>
    bool NeedNewLine(Ink.Parsed.Object obj) {
        if (IsNewLine(nextObject)) return false;
        if (newlineObject.Exists(type => type.IsInstanceOfType(obj))) return true;
        if (IsGatherNeedNewLine(obj)) return true;
        if (IsTagNeedNewLine(obj)) return true;
        if (IsLastDivert(obj)) return true;
        return false;
    }

    bool IsChoiceGather(Ink.Parsed.Object obj) {
        return choiceGatherObject.Exists(type => type.IsInstanceOfType(obj));
    }

    /// <summary>
    /// Plain and tunnel diverts count; a divert that is a function call does not.
    /// </summary>
    bool IsDivertTunnel (Ink.Parsed.Object obj) {
        switch (obj) {
            case TunnelOnwards _:
                return true;
            case Divert divert:
                return !divert.isFunctionCall;
            default:
                return false;
        }
    }

    /// <summary>
    /// Global declarations and constants are not indented by DumpStatement.
    /// </summary>
    bool IsGlobal(Ink.Parsed.Object obj) {
        switch (obj) {
            case VariableAssignment variableAssignment:
                return variableAssignment.isGlobalDeclaration;
            case ConstantDeclaration _:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// A tunnel divert that ends a run gets the closing -&gt;; with the trailing space DumpDivert
    /// adds, -&gt; t becomes -&gt; t -&gt;.
    /// </summary>
    void FixTunnel(Ink.Parsed.Object obj) {
        if (IsLastDivert(obj)) {
            if (obj is Divert divert && divert.isTunnel) {
                AddString("->");
            }
        }
    }
    
    /// <summary>
    /// Writes one item of a weave or content list with its surrounding markup: indentation, a ~ for
    /// code, braces around expressions inside text, a tunnel close and a line break. isInlineText
    /// must be settled before the tilde and brace checks. DumpObject may change it, so the closing
    /// brace and newline checks read it again afterwards.
    /// </summary>
    void DumpStatement(Ink.Parsed.Object obj, bool isInline = false) {
        if (!isInline && !IsMultiline(obj) && !IsGlobal(obj)) {
            // Choices and gathers sit one level left of the weave body: indentation is lowered
            // just for the tab and then restored.
            if (IsChoiceGather(obj)) {
                RemoveIndent();
                AddTab();
                AddIndent();
            } else {
                AddTab();
            }
        }
        // An expression not followed by a newline is taken to be part of the text line, like the x
        // in Hello {x} there, and is written in braces with no tilde or line break.
        if (obj is Ink.Parsed.Expression && !IsNewLine(nextObject)) isInlineText = true;
        if (!isInline && !isInlineText && NeedTilde(obj)) AddString("~ ");
        if (isInlineText && obj is Ink.Parsed.Expression) AddString("{");
        DumpObject(obj, isInline);
        if (isInlineText && obj is Ink.Parsed.Expression) AddString("}");
        FixTunnel(obj);
        if (!isInline && !isInlineText && NeedNewLine(obj)) AddLine();
    }

    /// <summary>
    /// Recursively replaces every ContentList with its items, so the weave loop sees a flat
    /// sequence and nextObject can look across content-list boundaries.
    /// </summary>
    void FlattenList(List<Ink.Parsed.Object> result, List<Ink.Parsed.Object> list) {
        foreach (var item in list) {
            switch (item) {
                case ContentList contentList:
                    FlattenList(result, contentList.content);
                    break;
                default:
                    result.Add(item);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Raises indentation for the body and walks the flattened items, setting nextObject before
    /// each one so the line-break rules can look one item ahead; the last item sees null. A block
    /// weave ends with a line break; an inline one does not.
    /// </summary>
    void DumpWeave(Weave weave, bool isInline = false) {
        AddIndent();

        var list = new List<Ink.Parsed.Object>();
        FlattenList(list, weave.content);
        
        for (int i = 0; i < list.Count; i++) {
            var item = list[i];
            nextObject = i < list.Count - 1 ? list[i + 1] : null;
            DumpStatement(item, isInline);
        }
        
        RemoveIndent(); if (!isInline) AddLine();
    }

    /// <summary>
    /// Items are written as inline statements, with no indentation, tilde or line break of their
    /// own.
    /// </summary>
    void DumpContentList(ContentList contentList) {
        if (contentList.content != null) {
            DumpListObj(contentList.content, "", item => DumpStatement(item, true));
        }
    }
    
    /// <summary>
    /// Writes a dotted path such as knot.stitch.
    /// </summary>
    void DumpPath(Ink.Parsed.Path path) {
        DumpListObj(path.components, ".", component => DumpIdentifier(component));
    }
    
    /// <summary>
    /// Function calls are written as name(args) without an arrow; threads use &lt;- and other
    /// diverts use -&gt;. Arguments are written whenever the list exists, so an empty list still
    /// writes ().
    /// </summary>
    void DumpDivert(Divert divert) {
        if (!divert.isFunctionCall) {
            if (divert.isThread) {
                AddString("<- ");
            } else {
                AddString("-> ");
            }
        }
        DumpPath(divert.target);
        if (divert.arguments != null) {
            AddString("(");
            DumpListObj(divert.arguments, ", ", DumpExpression);
            AddString(")");
        }
        if (divert.isTunnel) AddString(" ");
    }
    
    /// <summary>
    /// Writes -&gt;-&gt; alone, or -&gt;-&gt; target when a divert follows; the first arrow comes
    /// from here and the second from DumpDivert.
    /// </summary>
    void DumpTunnelOnwards(TunnelOnwards tunnelOnwards) {
        if (tunnelOnwards.divertAfter) {
            AddString("->");
            DumpDivert(tunnelOnwards.divertAfter);
        } else {
            AddString("->->");
        }
    }
    
    /// <summary>
    /// Both operands are written as nested expressions, so compound operands are parenthesized; the
    /// operator name is spaced on both sides.
    /// </summary>
    void DumpBinaryExpression(BinaryExpression binaryExpression) {
        DumpExpression(binaryExpression.leftExpression, false);
        AddString(" " + binaryExpression.opName + " ");
        DumpExpression(binaryExpression.rightExpression, false);
    }
    
    /// <summary>
    /// The operator is followed by a space before the nested operand.
    /// </summary>
    void DumpUnaryExpression(UnaryExpression unaryExpression) {
        AddString(unaryExpression.op + " ");
        DumpExpression(unaryExpression.innerExpression, false);
    }
    
    /// <summary>
    /// Writes x += expr or x -= expr when an amount is given, and x++ or x-- otherwise.
    /// </summary>
    void DumpIncDecExpression(IncDecExpression incDecExpression) {
        DumpIdentifier(incDecExpression.varIdentifier);
        if (incDecExpression.expression) {
            AddString(incDecExpression.isInc ? " += " : " -= ");
            DumpExpression(incDecExpression.expression);
        } else {
            AddString(incDecExpression.isInc ? "++" : "--");
        }
    }
    
    /// <summary>
    /// Sub-conditions are joined with and, and are written as top-level expressions, so they are
    /// not parenthesized themselves.
    /// </summary>
    void DumpMultipleConditionExpression(MultipleConditionExpression multipleConditionExpression) {
        DumpListObj(multipleConditionExpression.subExpressions, " and ", DumpExpression);
    }
    
    /// <summary>
    /// Joins the path identifiers with dots.
    /// </summary>
    void DumpVariableReference(VariableReference variableReference) {
        DumpListObj(variableReference.pathIdentifiers, ".", DumpIdentifier);
    }
    
    /// <summary>
    /// Booleans are written as lowercase true and false rather than the True and False that
    /// ToString gives; other values use their ToString.
    /// </summary>
    void DumpNumber(Number number) {
        switch(number.value) {
            case bool boolean:
                AddString(boolean ? "true" : "false");
                break;
            default:
                AddString(number.value.ToString());
                break;
        }
    }
    
    /// <summary>
    /// Writes a list literal such as (a, b), or () when there are no item identifiers.
    /// </summary>
    void DumpList(List list) {
        AddString("(");
        if (list.itemIdentifierList != null) {
            DumpListObj(list.itemIdentifierList, ", ", DumpIdentifier);
        }
        AddString(")");
    }
    
    void DumpDivertTarget(DivertTarget divertTarget) {
        DumpDivert(divertTarget.divert);
    }
    
    /// <summary>
    /// Prefixes temp for new temporaries, LIST or VAR for global declarations, and nothing for
    /// plain assignments; the value is either an expression or a list definition.
    /// </summary>
    void DumpVariableAssignment(VariableAssignment variableAssignment) {
        if (variableAssignment.isNewTemporaryDeclaration) {
            AddString("temp ");
        } else if (variableAssignment.isGlobalDeclaration) {
            if (variableAssignment.listDefinition) {
                AddString("LIST ");
            } else {
                AddString("VAR ");
            }  
        }
        DumpIdentifier(variableAssignment.variableIdentifier);
        AddString(" = ");
        if (variableAssignment.expression) {
            DumpExpression(variableAssignment.expression);
        } else if (variableAssignment.listDefinition) {
            DumpListDefinition(variableAssignment.listDefinition);
        }
    }
    
    /// <summary>
    /// Writes CONST name = value.
    /// </summary>
    void DumpConstantDeclaration(ConstantDeclaration constantDeclaration) {
        AddString("CONST ");
        DumpIdentifier(constantDeclaration.constantIdentifier);
        AddString(" = ");
        DumpExpression(constantDeclaration.expression);
    }

    /// <summary>
    /// Items are comma-separated, and those in the initial list are parenthesized, e.g. (a), b, c.
    /// </summary>
    void DumpListDefinition(ListDefinition listDefinition) {
        DumpListObj(listDefinition.itemDefinitions, ", ", DumpListElementDefinition);
    }
    
    void DumpListElementDefinition(ListElementDefinition listElementDefinition) {
        if (listElementDefinition.inInitialList) AddString("(");
        DumpIdentifier(listElementDefinition.identifier);
        if (listElementDefinition.inInitialList) AddString(")");
    }
    
    /// <summary>
    /// Only the first branch decides whether the conditional is inline. The block form puts { and
    /// the optional condition on their own line and closes with an indented }. The inline form
    /// stays on one line and closes with a space before }.
    /// </summary>
    void DumpConditional(Conditional conditional) {
        bool isInline = conditional.branches[0].isInline;
        if (!isInline) AddTab();
        AddString("{ ");
        if (conditional.initialCondition) {
            DumpExpression(conditional.initialCondition);
            AddString(": ");
        }
        if (!isInline) AddLine();
        foreach (var branch in conditional.branches) {
            DumpConditionalSingleBranch(branch, conditional.initialCondition);
        }
        if (!isInline) AddTab(); else AddString(" ");
        AddString("}");
    }
    
    /// <summary>
    /// In block form, a branch with its own condition or an else gets a '- cond:' or '- else:'
    /// marker. With an initial condition, the content follows on the same line after a tab;
    /// otherwise it starts on the next line. Inline branches after the true one are separated by '
    /// | ', giving { x: yes | no }. In both forms the branch content is read as a Weave from the
    /// first content slot.
    /// </summary>
    void DumpConditionalSingleBranch(ConditionalSingleBranch conditionalSingleBranch, bool hasInitialCondition = false) {
        if (!conditionalSingleBranch.isInline) {
            if (conditionalSingleBranch.ownExpression || conditionalSingleBranch.isElse) {
                AddTab();
                AddString("- ");
            }
            if (conditionalSingleBranch.ownExpression) {
                DumpExpression(conditionalSingleBranch.ownExpression);
            } else if (conditionalSingleBranch.isElse) {
                AddString("else");
            }
            if (conditionalSingleBranch.ownExpression || conditionalSingleBranch.isElse) {
                AddString(": ");
                if (!hasInitialCondition) {
                    AddLine();
                } else {
                    AppendTab(1);
                }
            }
        } else {
            if (!conditionalSingleBranch.isTrueBranch) {
                AddString(" | ");
            }
        }
        var branchContent = conditionalSingleBranch.content[0] as Weave;
        if (!conditionalSingleBranch.isInline) {
            DumpWeave(branchContent);
        } else {
            DumpWeave(branchContent, true);
        }
    }
    
    /// <summary>
    /// Written through its proxy divert, so it follows DumpDivert's rules for arrows and arguments.
    /// </summary>
    void DumpFunctionCall(FunctionCall functionCall) {
        DumpDivert(functionCall.proxyDivert);
    }
    
    /// <summary>
    /// Writes return, followed by the value when there is one; a bare return keeps its trailing
    /// space.
    /// </summary>
    void DumpReturn(Return returnObj) {
        AddString("return ");
        if (returnObj.returnedExpression) {
            DumpExpression(returnObj.returnedExpression);
        }
    }
    
    /// <summary>
    /// Writes one dash per indentation level, separated by spaces, then a tab and an optional
    /// (label); depth 2 with the label end gives - -, a tab and (end).
    /// </summary>
    void DumpGather(Gather gather) {
        var list = new List<string>();
        for (int i = 0; i < gather.indentationDepth; i++) {
            list.Add("-");
        }
        AddString(string.Join(' ', list));
        AppendTab(1);
        if (gather.identifier != null) {
            AddString("(");
            DumpIdentifier(gather.identifier);
            AddString(")");
        }
    }
    
    /// <summary>
    /// Writes one marker per level (* for once-only, + for sticky), then an optional (label) and
    /// {condition}, the start content, bracketed choice-only content and the inner content.
    /// Brackets appear when there is choice-only content, or when both start and inner content are
    /// non-empty so the two stay apart, e.g. * Hi[] there.
    /// </summary>
    void DumpChoice(Choice choice) {
        var list = new List<string>();
        for (int i = 0; i < choice.indentationDepth; i++) {
            list.Add(choice.onceOnly ? "*" : "+");
        }
        AddString(string.Join(' ', list));
        AppendTab(1);
        if (choice.identifier != null) {
            AddString("(");
            DumpIdentifier(choice.identifier);
            AddString(") ");
        }
        if (choice.condition) {
            AddString("{");
            DumpExpression(choice.condition);
            AddString("} ");
        }
        // isInlineText is forced on before each part because tags or glue inside the previous part
        // may have cleared it; this keeps the brackets and content in text segments.
        isInlineText = true;
        if (choice.startContent) {
            DumpContentList(choice.startContent);
        }
        if (choice.choiceOnlyContent || (!IsEmpty(choice.startContent) && !IsEmpty(choice.innerContent))) {
            isInlineText = true;
            AddString("[");
            isInlineText = true;
            
            if (choice.choiceOnlyContent) {
                DumpContentList(choice.choiceOnlyContent);
            }
            isInlineText = true;
            AddString("]");
        }
        isInlineText = true;
        if (choice.innerContent) {
            DumpContentList(choice.innerContent);
        }
    }
    
    /// <summary>
    /// Tags are not written into the line. While a tag is open everything goes to tagSb, and when
    /// it closes the trimmed text is stored in currentLineTags for ToLine to append. Closing a tag
    /// also ends the current text segment.
    /// </summary>
    void DumpTag(Tag tag) {
        if (tag.isStart) {
            isInTag = true;
            AddString("# ");
            tagSb.Clear();
        } else {
            AddString(" ");
            isInTag = false;
            isInlineText = false;
            currentLineTags.Add(tagSb.ToString().Trim());
            tagSb.Clear();
        }
    }
}
