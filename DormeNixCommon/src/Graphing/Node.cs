/*
 * Finds a route with the fewest edges between two elements of a directed graph. NodeGraph maps
 * each element to one Node, and that Node's Id indexes the Visited flags and the reset list. Each
 * Node keeps its outgoing neighbours both by name and in insertion order. GetPath resets every
 * node, runs the recursive relaxation from the start, then follows PreviousVertex links back from
 * the finish and reverses them. Search results are stored on the nodes, so each call overwrites
 * those of the one before.
 */
using System.Collections.Generic;
using System.Linq;
namespace DormeNix.Common.Graphing
{
    public class Node<T>
    {
        public T Element;
        public Dictionary<string, Node<T>> Paths;
        public int Id { get; private set; }
        /// <summary>
        /// Edges from the last search's start; int.MaxValue marks a node that search did not reach.
        /// </summary>
        public int Distance = 0;
        List<Node<T>> Nodes;
        /// <summary>
        /// Predecessor on the best route the last search found; null for the start and for
        /// unreached nodes.
        /// </summary>
        public Node<T> PreviousVertex;
        public Node(T element, int id)
        {
            Element = element;
            Paths = new Dictionary<string, Node<T>>();
            Distance = int.MaxValue;
            Nodes = new List<Node<T>>();
            Id = id;
        }
        public void AddPath(string name, Node<T> node)
        {
            // A second path under an existing name is ignored, so the first target stays.
            if (!Paths.ContainsKey(name))
            {
                Paths.Add(name, node);
                Nodes.Add(node);
            }
        }
        public List<Node<T>> GetNodes()
        {
            return Nodes;
        }

    }

    public class NodeGraph<T>
    {
        Dictionary<T, Node<T>> lookUp;
        /// <summary>
        /// Indexed by Node.Id. Ids come from lookUp.Count when a node is created, so they run from
        /// 0 to n-1 and match the positions in resetList.
        /// </summary>
        List<bool> Visited = new List<bool>();
        List<Node<T>> resetList = new List<Node<T>>();
        public NodeGraph()
        {
            lookUp = new Dictionary<T, Node<T>>();
        }

        public Node<T> Get(T element)
        {
            return lookUp[element];
        }

        public void GetPath(T start, T Finish, ref List<T> path)
        {
            path.Clear();
            Reset();
            if (!lookUp.ContainsKey(start) || !lookUp.ContainsKey(Finish))
            {
                return;
            }
            Node<T> StartingPoint = lookUp[start];
            Node<T> FinishPoint = lookUp[Finish];
            Visited[StartingPoint.Id] = true;
            StartingPoint.Distance = 0;

            // Search is a recursive depth-first pass that relaxes edges; a node reached again by a
            // shorter route is explored again, so the path is a shortest one. Deep graphs can
            // overflow the stack.
            CalculateEdges(StartingPoint, FinishPoint);
            Node<T> current = FinishPoint;
            // When Finish cannot be reached, the path stays empty.
            if (current != StartingPoint && current.PreviousVertex == null)
                return;
            // Example: with edges A->B, B->C and A->C, searching from A to C reaches C from A at
            // Distance 1. The walk gives C, A, and reversing gives A, C. When start equals finish,
            // the result is that one element.
            path.Add(current.Element);
            while ((current = current.PreviousVertex) != null)
                path.Add(current.Element);
            path.Reverse();
            return;
        }
        void CalculateEdges(Node<T> Current, Node<T> Finish)
        {

            List<Node<T>> Paths = Current.GetNodes();
            Visited[Current.Id] = true;
            for (int i = 0; i < Paths.Count; i++)
            {
                Node<T> neighbor = Paths[i];
                // Every edge costs 1, whatever its name.
                int DistanceFromRoot = Current.Distance + 1;
                var IsShorterRoute = DistanceFromRoot < neighbor.Distance;
                if (IsShorterRoute)
                {

                    neighbor.Distance = DistanceFromRoot;
                    neighbor.PreviousVertex = Current;
                    // A shorter route opens an explored node again.
                    Visited[neighbor.Id] = false;
                }

            }
            // Sorts a new copy and leaves the node's own list alone, so the nearest neighbours are
            // descended into first.
            Paths = Paths.OrderBy(o => o.Distance).ToList();
            for (int i = 0; i < Paths.Count; i++)
            {
                Node<T> node = Paths[i];
                //ignore explored nodes
                if (Visited[node.Id])
                {
                    continue;
                }
                CalculateEdges(node, Finish);
            }
        }
        public void Reset()
        {
            for (int i = 0; i < Visited.Count; i++)
            {
                Visited[i] = false;
                resetList[i].Distance = int.MaxValue;
                resetList[i].PreviousVertex = null;
            }
        }
        /// <summary>
        /// Only point1 gains an outgoing edge; a two-way link needs a second call. Missing nodes
        /// are created along the way.
        /// </summary>
        public void AddPath(T point1, T point2, string pathname)
        {
            Node<T> point1Node = AddNode(point1);
            Node<T> point2Node = AddNode(point2);
            point1Node.AddPath(pathname, point2Node);
        }


        public Node<T> AddNode(T Element)
        {
            if (!lookUp.ContainsKey(Element))
            {
                Node<T> newNode = new Node<T>(Element, lookUp.Count);
                lookUp.Add(Element, newNode);
                Visited.Add(false);
                resetList.Add(newNode);
            }
            return lookUp[Element];
        }
    }
}
