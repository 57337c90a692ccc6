/*
 * Navigation graph for the AI. Each node wraps a Platform and holds its outgoing connections, and
 * each connection lists the recorded AILinks that reach one destination node. AddConnection groups
 * links by destination, so it never creates two connections from one node to the same destination.
 * Both classes are Serializable, and each node also carries per-attribute values, a cost and an
 * index order over its connections.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    [Serializable]
    public class AINodeConnection
    {
        private AINavNode _Destination;
        private List<AI.AILink> _Inputs;

        /// <summary>
        /// Leaves Destination and Inputs null; AddConnection relies on the other constructor, which
        /// allocates Inputs.
        /// </summary>
        public AINodeConnection() { }

        public AINodeConnection(AINavNode destination)
        {
            this.Destination = destination;
            this.Inputs = new List<AI.AILink>();
        }

        public AINavNode Destination
        {
            get { return _Destination; }
            set { _Destination = value; }
        }

        public List<AI.AILink> Inputs
        {
            get { return _Inputs; }
            set { _Inputs = value; }
        }
    }
    
    [Serializable]
    public class AINavNode
    {
        private Platform _Platform;
        /// <summary>
        /// Indexed by NodeAttribute values cast to int.
        /// </summary>
        private float[] _NodeAttributes;
        private List<AINodeConnection> _Connections;
        private int[] _Order;
        private float _Cost;

        public AINavNode(Platform platform)
        {
            this.Connections = new List<AINodeConnection>();
            this.Platform = platform;
            // One attribute slot per NodeAttribute, all starting at 0.
            this._NodeAttributes = new float[(int)NodeAttribute.NUM_VALUES];
        }

        /// <summary>
        /// Builds the identity order 0..Count-1 over the current connections. Connections added
        /// afterwards are not covered, so call this once the node's connections are complete.
        /// Example: three connections give {0, 1, 2}.
        /// </summary>
        public void AllocateJumblarOrder()
        {
            this.Order = new int[this.Connections.Count];
            for (int i = 0; i < this.Order.Length; i++)
            {
                this.Order[i] = i;
            }
        }

        public int[] Order
        {
            get { return _Order; }
            set { _Order = value; }
        }

        public List<AINodeConnection> Connections
        {
            get { return _Connections; }
            set { _Connections = value; }
        }

        public Platform Platform
        {
            get { return _Platform; }
            set { _Platform = value; }
        }

        public float[] NodeAttributes
        {
            get { return _NodeAttributes; }
            set { _NodeAttributes = value; }
        }

        public float Cost
        {
            get { return _Cost; }
            set { _Cost = value; }
        }

        public void AddConnection(AINavNode destination, AI.AILink link)
        {
            AINodeConnection connection = null;
            foreach (AINodeConnection c in Connections)
            {
                // Destination is compared by reference, so links to the same node object share one
                // connection.
                if (c.Destination == destination)
                {
                    connection = c;
                    break;
                }
            }
            if (connection == null)
            {
                connection = new AINodeConnection(destination);
                Connections.Add(connection);
            }
            connection.Inputs.Add(link);
        }
    }
}
