// Stand-in for the ink compiler's parsed tree (Ink.Parsed): the node classes a parsed ink story is made of.
using System.Collections.Generic;
using System.Linq;

namespace Ink.Parsed
{
    /// <summary>
    /// Nodes in this stub are plain data with no parent link and no runtime object, so nothing can
    /// be resolved or compiled from them; the ink compiler's parsed objects link to their parent
    /// and generate runtime content.
    /// </summary>
    public class Object
    {
        public List<Object> content;
        public string typeName => GetType().Name;
        public static implicit operator bool(Object o) => o is not null;
    }

    public class Identifier
    {
        public string name;
        public override string ToString() => name;
    }

    public class Path
    {
        public List<Identifier> components;
        public override string ToString() => string.Join(".", components.Select(c => c.name));
    }

    public class FlowBase : Object
    {
        public class Argument
        {
            public Identifier identifier;
            public bool isByReference;
        }

        public Identifier identifier;
        public List<Argument> arguments;
        public bool isFunction;
        public bool hasParameters => arguments != null && arguments.Count > 0;
    }

    public class Story : FlowBase { }
    public class Knot : FlowBase { }
    public class Stitch : FlowBase { }

    public class Weave : Object
    {
        public int baseIndentIndex;
    }

    public class Text : Object
    {
        public string text;
    }

    public class Glue : Object { }
    public class ContentList : Object { }

    public class Tag : Object
    {
        public bool isStart;
    }

    public enum SequenceType { Stopping = 1, Cycle = 2, Shuffle = 4, Once = 8 }

    public class Sequence : Object
    {
        public SequenceType sequenceType;
        public List<Object> sequenceElements;
    }

    public class Divert : Object
    {
        public Path target;
        public List<Expression> arguments;
        public bool isFunctionCall, isThread, isTunnel, isEmpty;
    }

    public class TunnelOnwards : Object
    {
        public Divert divertAfter;
    }

    public class Gather : Object
    {
        public Identifier identifier;
        public int indentationDepth;
    }

    public class Choice : Object
    {
        public Identifier identifier;
        public int indentationDepth;
        public bool onceOnly;
        public Expression condition;
        public ContentList startContent, choiceOnlyContent, innerContent;
    }

    public class Conditional : Object
    {
        public Expression initialCondition;
        public List<ConditionalSingleBranch> branches;
    }

    public class ConditionalSingleBranch : Object
    {
        public Expression ownExpression;
        public bool isInline, isTrueBranch, isElse;
    }

    public class Return : Object
    {
        public Expression returnedExpression;
    }

    public class VariableAssignment : Object
    {
        public Identifier variableIdentifier;
        public Expression expression;
        public ListDefinition listDefinition;
        public bool isGlobalDeclaration, isNewTemporaryDeclaration;
    }

    public class ConstantDeclaration : Object
    {
        public Identifier constantIdentifier;
        public Expression expression;
    }

    public class ListDefinition : Object
    {
        public List<ListElementDefinition> itemDefinitions;
    }

    public class ListElementDefinition : Object
    {
        public Identifier identifier;
        public bool inInitialList;
    }

    public abstract class Expression : Object { }

    public class BinaryExpression : Expression
    {
        public Expression leftExpression, rightExpression;
        public string opName;
    }

    public class UnaryExpression : Expression
    {
        public Expression innerExpression;
        public string op;
    }

    public class IncDecExpression : Expression
    {
        public Identifier varIdentifier;
        public Expression expression;
        public bool isInc;
    }

    public class MultipleConditionExpression : Expression
    {
        public List<Expression> subExpressions;
    }

    public class VariableReference : Expression
    {
        public List<Identifier> pathIdentifiers;
        public Identifier identifier => new Identifier { name = string.Join(".", pathIdentifiers.Select(i => i.name)) };
    }

    public class Number : Expression
    {
        public object value;
    }

    public class FunctionCall : Expression
    {
        public Divert proxyDivert;
    }

    public class List : Expression
    {
        public List<Identifier> itemIdentifierList;
    }

    public class DivertTarget : Expression
    {
        public Divert divert;
    }
}
