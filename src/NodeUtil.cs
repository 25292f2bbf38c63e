/*
 * xNode graph helpers: collecting every node reachable through port connections, reading a numeric
 * suffix from a port's field name, and reading a port's output value as a given type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using XNode;

public static class NodeUtil
{
	public static IEnumerable<Node> GetAllConnectedNodes(this Node startNode)
	{
		var nodes = new List<Node>();
		var nodesSet = new HashSet<Node>();
		var nodesToProcess = new Stack<Node>();

		// Depth-first walk over every port of each node; nodes go into the set when pushed, so
		// each appears once and startNode comes first.
		nodesToProcess.Push(startNode);
		nodesSet.Add(startNode);
		while (nodesToProcess.TryPop(out var node))
		{
			nodes.Add(node);

			foreach (var port in node.Ports)
			{
				if (port == null) continue;
				foreach (var connectPort in port.GetConnections())
				{
					var newNode = connectPort?.node;
					if (newNode == null || nodesSet.Contains(newNode)) continue;
					nodesSet.Add(newNode);
					nodesToProcess.Push(newNode);
				}
			}
		}

		return nodes;
	}

	public static int GetIndex(this NodePort nodePort)
	{
		// A name like "items 3" gives 3 and a name without a space gives -1; a last token that
		// isn't a number makes int.Parse throw.
		var fieldStrs = nodePort.fieldName.Split(' ');
		if (fieldStrs.Length < 2) return -1;
		return int.Parse(fieldStrs[fieldStrs.Length - 1]);
	}

	public static T GetOutputValue<T>(this NodePort nodePort)
	{
		var v = nodePort.GetOutputValue();
		// A null or wrongly typed value gives default(T).
		if (!(v is T result)) return default;
		return result;
	}
}
