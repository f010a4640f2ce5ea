using System.Collections;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Finds out whether putting a node into a container would close a cycle in the node graph.
    /// </summary>
    internal class XmpCycleDetector
    {
        private readonly Hashtable _visited = new Hashtable();

        /// <summary>
        /// Returns true when the container can be reached from the node through its child nodes.
        /// </summary>
        /// <param name="node">The node about to be added</param>
        /// <param name="container">The node it is added to</param>
        public bool DetectCycle(XmpNode node, XmpNode container)
        {
            if (node == null)
                return false;
            if (ReferenceEquals(node, container))
                return true;
            if (_visited.Contains(node))
                return false;
            _visited.Add(node, null);
            IEnumerator children = node.GetEnumerator();
            if (children == null)
                return false;
            while (children.MoveNext())
            {
                if (DetectCycle(children.Current as XmpNode, container))
                    return true;
            }
            return false;
        }
    }
}
