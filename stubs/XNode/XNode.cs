// Stand-in for xNode: node assets with ports found from [Input]/[Output] fields, graphs that wire their nodes' listed connections on load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    // A node; its JSON may list "connections": [{"port": "output", "node": "1" (index in the graph) or "NodeName", "targetPort": "input"}].
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue { Never, Unconnected, Always }
        public enum ConnectionType { Multiple, Override }
        public enum TypeConstraint { None, Inherited, Strict, InheritedInverse, InheritedAny }

        public NodeGraph graph;
        [SerializeField] internal List<NodeConnection> connections = new List<NodeConnection>();
        [NonSerialized] Dictionary<string, NodePort> ports;

        public IEnumerable<NodePort> Ports => PortMap.Values;

        Dictionary<string, NodePort> PortMap
        {
            get
            {
                if (ports != null) return ports;
                ports = new Dictionary<string, NodePort>();
                for (var t = GetType(); t != typeof(Node); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = f.GetCustomAttributes(true).OfType<PortAttribute>().FirstOrDefault();
                        if (a == null) continue;
                        var dir = a is InputAttribute ? NodePort.IO.Input : NodePort.IO.Output;
                        if (!a.dynamicPortList) { ports[f.Name] = new NodePort(f.Name, dir, a.connectionType, this); continue; }
                        int count = (f.GetValue(this) as IList)?.Count ?? 0;
                        for (int i = 0; i < count; i++) ports[f.Name + " " + i] = new NodePort(f.Name + " " + i, dir, a.connectionType, this);
                    }
                return ports;
            }
        }

        public NodePort GetPort(string fieldName) => PortMap.TryGetValue(fieldName, out var p) ? p : null;
        public NodePort GetInputPort(string fieldName) => GetPort(fieldName) is NodePort p && p.IsInput ? p : null;
        public NodePort GetOutputPort(string fieldName) => GetPort(fieldName) is NodePort p && p.IsOutput ? p : null;

        public virtual object GetValue(NodePort port)
        {
            Debug.LogWarning($"No GetValue(NodePort port) override defined for {GetType()}");
            return null;
        }

        public virtual void OnCreateConnection(NodePort from, NodePort to) { }

        protected virtual void Init() { }
        protected void OnEnable() => Init();

        [AttributeUsage(AttributeTargets.Field)]
        public abstract class PortAttribute : Attribute
        {
            public ConnectionType connectionType;
            public bool dynamicPortList;
        }

        public class InputAttribute : PortAttribute
        {
            /// <summary>
            /// This stub accepts backingValue and typeConstraint but ignores them, whereas xNode
            /// uses them for the editor's field display and for which ports may connect.
            /// </summary>
            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
            { this.connectionType = connectionType; this.dynamicPortList = dynamicPortList; }
        }

        public class OutputAttribute : PortAttribute
        {
            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Never, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None, bool dynamicPortList = false)
            { this.connectionType = connectionType; this.dynamicPortList = dynamicPortList; }
        }
    }

    [Serializable]
    public class NodeConnection
    {
        public string port, node, targetPort;
    }

    public class NodePort
    {
        public enum IO { Input, Output }

        readonly List<NodePort> connections = new List<NodePort>();
        public string fieldName { get; }
        public Node node { get; }
        public IO direction { get; }
        public Node.ConnectionType connectionType { get; }

        public NodePort(string fieldName, IO direction, Node.ConnectionType connectionType, Node node)
        {
            this.fieldName = fieldName; this.direction = direction; this.connectionType = connectionType; this.node = node;
        }

        public bool IsInput => direction == IO.Input;
        public bool IsOutput => direction == IO.Output;
        public bool IsConnected => connections.Count > 0;
        public NodePort Connection => connections.FirstOrDefault();
        public List<NodePort> GetConnections() => connections.ToList();
        public bool IsConnectedTo(NodePort port) => connections.Contains(port);

        /// <summary>
        /// A null port, the port itself or an existing link is skipped silently here, where xNode
        /// logs a warning; unlike xNode, this stub also links two ports of the same direction.
        /// </summary>
        public void Connect(NodePort port)
        {
            if (port == null || port == this || IsConnectedTo(port)) return;
            if (connectionType == Node.ConnectionType.Override) ClearConnections();
            if (port.connectionType == Node.ConnectionType.Override) port.ClearConnections();
            connections.Add(port);
            port.connections.Add(this);
            var (from, to) = IsOutput ? (this, port) : (port, this);
            node.OnCreateConnection(from, to);
            port.node.OnCreateConnection(from, to);
        }

        public void Disconnect(NodePort port) { connections.Remove(port); port.connections.Remove(this); }
        public void ClearConnections() { foreach (var p in connections.ToArray()) Disconnect(p); }

        public object GetOutputValue() => IsInput ? null : node.GetValue(this);
    }

    // A graph asset: "nodes" lists node assets (paths) or inline nodes ({"$type": ...}); their connections are wired when it loads.
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        protected void OnEnable()
        {
            foreach (var n in nodes) if (n != null) n.graph = this;
            foreach (var n in nodes)
            {
                if (n == null) continue;
                foreach (var c in n.connections)
                {
                    var target = int.TryParse(c.node, out int i) ? nodes[i] : nodes.FirstOrDefault(x => x != null && x.name == c.node);
                    var from = n.GetPort(c.port);
                    var to = target?.GetPort(c.targetPort);
                    if (from == null || to == null) Debug.LogWarning($"{name}: can't connect {n.name}.{c.port} to {c.node}.{c.targetPort}");
                    else from.Connect(to);
                }
            }
        }
    }
}
