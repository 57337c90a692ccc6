using System;
using System.Collections.Generic;
using System.Linq;
using engine.input;
using Microsoft.Xna.Framework;

namespace meta.game
{
    /// <summary>
    /// A graph with one node per platform, linked by recorded jump links. Node index equals
    /// platform index, so platform IDs can be used directly as indices into Nodes.
    /// </summary>
    public class AINavManager
    {
        // The full list of nodes in the graph
        private List<AINavNode>     _Nodes;
        private List<List<AINodeConnection>> _Paths;
        private List<float> _Costs;

        // The node representing where the search is starting from
        private AINavNode _Root;

        #region Properties
        public List<AINavNode> Nodes
        {
            get { return _Nodes; }
            set { _Nodes = value; }
        }

        public List<List<AINodeConnection>> Paths
        {
            get { return _Paths; }
            set { _Paths = value; }
        }

        public List<float> Costs
        {
            get { return _Costs; }
            set { _Costs = value; }
        }

        public AINavNode Root
        {
            get { return _Root; }
            set { _Root = value; }
        }
        #endregion Properties

        // Initializes the nav mesh based upon the platforms supplied.
        public void Construct(List<Platform> platforms, List<AI.AILink> links)
        {
            if (links == null)
            {
                return;
            }

            Nodes = new List<AINavNode>();
            foreach(Platform plat in platforms)
            {
                Nodes.Add(new AINavNode(plat));
            }

            // Gets the platforms that the links are referencing and moves them over into our nodes
            foreach(AI.AILink link in links)
            {
                // Set up connections based upon all the links
                Nodes[(int)link.StartPlatformID].AddConnection(Nodes[(int)link.EndPlatformID], link);
            }

            for (int i = 0; i < Nodes.Count; i++)
            {
                Nodes[i].AllocateJumblarOrder();
            }

            // Ten reusable scratch paths; only indices 0 (best) and 1 (working) are used by
            // FindPathHeuristic.
            Paths = new List<List<AINodeConnection>>(10);
            Costs = new List<float>(10);
            for (int i = 0; i < 10; i++)
            {
                Paths.Add(new List<AINodeConnection>(Nodes.Count/2));
                Costs.Add(0.0f);
            }
        }

        public void Update()
        {
            if (Nodes == null)
            {
                return;
            }

            // Clear all the node attrbiutes (to be re-established soon after)
            ClearAllAttributes();
            
            // Set all the node influences based upon what is going on in the game
            SetNodeInfluences(BaseGameComponent.instance);
        }

        public void SetNodeAttribute(int platformID, NodeAttribute attrib)
        {
            Nodes[platformID].NodeAttributes[(int)attrib]++;
        }

        public void ClearAllAttributes()
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                for (int j = 0; j < (int)NodeAttribute.NUM_VALUES; j++)
                {
                    Nodes[i].NodeAttributes[j] = 0;
                    // Cost is reset inside the inner loop too, so it is simply written again for
                    // each attribute.
                    Nodes[i].Cost = 0;
                }
            }
        }

        // Calculates the cost for a node.
        public float CalculateCostVal(AINavNode node, float[] heuristicValue, PlayerIndex playerIndex)
        {
            float ret = GameParams.instance.get(GameParams.ParameterRef.AI_BASE_NODE_COST);
            for (int i = 0; i < (int)NodeAttribute.NUM_VALUES; i++)
            {
                if (IsAttributeValid(playerIndex, i))
                {
                    ret += node.NodeAttributes[i] * heuristicValue[i];
                }
            }

            return ret;
        }

        // Calculates the cost for a node.
        private void CalculateCost(AINavNode node, float[] heuristicValue, PlayerIndex playerIndex)
        {
            node.Cost = CalculateCostVal(node, heuristicValue, playerIndex);
        }

        // Calculates the cost for a node based upon distance to destination. Higher cost = worse
        private float CalculateDistanceCost(AINavNode startNode, AINavNode node)
        {
            // The distance is normalised by 2048 before weighting, so a platform 1024 units away
            // adds half of AI_NODE_DISTANCE_WEIGHT.
            return Vector2.Distance(startNode.Platform.center, node.Platform.center) / 2048.0f
                * GameParams.instance.get(GameParams.ParameterRef.AI_NODE_DISTANCE_WEIGHT);
        }

        // Computes the path to get to our goal from the starting node. Returns false if there are no nodes to search.
        public bool FindPathHeuristic(ref List<AINodeConnection> path, float[] heuristicValue, int depth, int startID, PlayerIndex playerIndex)
        {
            if (heuristicValue.Length != (int)NodeAttribute.NUM_VALUES)
            {
                throw new Exception("Not enough heuristics sent in.");
            }

            if (_Nodes.Count == 0)
            {
                return false;
            }

            path.Clear();

            _Root = _Nodes[startID];
            
            // Set all the costs, and find the cheapest node to set as the goal, favouring whichever one is closer to the starting point
            AINavNode goalNode = null;
            float goalNodeCost = 0;
            for (int i = 0; i < Nodes.Count; i++)
            {
                if (i != startID && Nodes[i].Connections.Count != 0)
                {
                    // Calculate the heuristic cost
                    CalculateCost(Nodes[i], heuristicValue, playerIndex);

                    // Add the distance cost and keep the cheapest node
                    float calculatedNodeCost = CalculateDistanceCost(_Root, Nodes[i]);
                    if (goalNode == null || (Nodes[i].Cost + calculatedNodeCost) < (goalNode.Cost + goalNodeCost))
                    {
                        goalNode = Nodes[i];
                        goalNodeCost = calculatedNodeCost;
                    }
                }
            }
            int _StartPath = 0, _CurrPath = 1;
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Clear();
                // These cost seeds are never read by FindPath, which starts from 0.
                Costs[i] = _Root.Cost;
            }

            bool goalFound = false;

            // A depth-limited exhaustive search that avoids revisiting nodes. Its cost grows
            // roughly as branching^depth, so AI_SEARCH_DEPTH has to stay small.
            FindPath(Paths[_StartPath], Paths[_CurrPath], _Root, goalNode, 0, float.MaxValue, depth, ref goalFound);
            
            // Copy over the best path to the output
            foreach (AINodeConnection node in Paths[_StartPath])
            {
                path.Add(node);
            }

            return true;
        }

        private void SaveBestPath(List<AINodeConnection> bestPath, List<AINodeConnection> currentPath)
        {
            bestPath.Clear();
            foreach (AINodeConnection node in currentPath)
            {
                bestPath.Add(node);
            }
        }

        // Recursively find the path that has the lowest cost. We search as deep as the specified depth.
        // returns cost of the path
        private float FindPath(List<AINodeConnection> bestPath, List<AINodeConnection> currentPath, AINavNode curr, AINavNode goal, float currentCost, float bestCost, int depth, ref bool goalFound)
        {
            // If we reached the end of this pass
            if (curr == goal)
            {
                // The first path to reach the goal always wins over depth-limited partial paths
                // saved earlier, even if those were cheaper. After that, only cheaper goal paths
                // replace it.
                if (!goalFound)
                {
                    SaveBestPath(bestPath, currentPath);
                    goalFound = true;
                    return currentCost;
                }
                // Check if this pass was the best, save if it was
                else if (currentCost < bestCost)
                {
                    SaveBestPath(bestPath, currentPath);
                    return currentCost;
                }
                else
                {
                    return bestCost;
                }
            }

            // If we reached the end of this paths depth
            if (depth == 0)
            {
                // Check if this pass was the best, save if it was; once a path reaches the goal,
                // partial paths no longer replace it
                if (!goalFound && currentCost < bestCost)
                {
                    SaveBestPath(bestPath, currentPath);
                    return currentCost;
                }
                else
                {
                    return bestCost;
                }
            }

            // Iterate through all children and keep searching 
            foreach (AINodeConnection node in curr.Connections)
            {
                // The root is never re-entered, and nodes already on the path are skipped, so
                // paths contain no cycles.
                if (node.Destination == _Root)
                {
                    continue;
                }

                bool pathAlreadyContainsNode = false;
                foreach (AINodeConnection currPathNode in currentPath)
                {
                    if (currPathNode.Destination == node.Destination)
                    {
                        pathAlreadyContainsNode = true;
                        break;
                    }
                }

                // If path does not already contain this node, search it
                if (!pathAlreadyContainsNode)
                {
                    // Path cost is the sum of the heuristic costs of the nodes entered; distance
                    // cost plays a part only in choosing the goal.
                    currentCost += node.Destination.Cost;
                    currentPath.Add(node);
                    bestCost = FindPath(bestPath, currentPath, node.Destination, goal, currentCost, bestCost, depth - 1, ref goalFound);       // Recursive step
                    // Add and remove are paired around the recursion so currentPath and
                    // currentCost return to their earlier values for the next sibling.
                    currentPath.RemoveAt(currentPath.Count - 1);
                    currentCost -= node.Destination.Cost;
                }
            }
            return bestCost;
        }

        // Figures out what all the influences on the nav graph should be.
        public void SetNodeInfluences(BaseGameComponent game)
        {
            #region Properties
            float DUDE_DEADLY_BALL_INFLUENCE_RADIUS = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_DEADLY_BALL_INFLUENCE_RADIUS);
            float DUDE_DEADLY_BALL_INFLUENCE = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_DEADLY_BALL_INFLUENCE);
            float DUDE_BALL_INFLUENCE_RADIUS = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_BALL_INFLUENCE_RADIUS);
            float DUDE_BALL_INFLUENCE = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_BALL_INFLUENCE);
            float DUDE_INFLUENCE_RADIUS = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_INFLUENCE_RADIUS);
            float DUDE_INFLUENCE = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_INFLUENCE);
            #endregion

            foreach (AINavNode node in Nodes)
            {
                // Iterate through all players and set the influences
                for (int i = 0; i < 4; i++)
                {
                    Dude other = (Dude)game.game_objects[(int)e_object_type.DUDE0 + i];
                    if (other.active && other.isAlive())
                    {
                        // Calculate the distance to a dude
                        Vector2 otherPos = node.Platform.center;
                        // Measured from the platform's top edge at its horizontal centre.
                        otherPos.Y = node.Platform.y;
                        float distance = Vector2.Distance(other.m_vPos, otherPos);

                        // Set dude x influence attribute if we are close enough
                        if (other.has_ball)
                        {
                            // If the player is deadly, then influence is based on DUDE_X_DEADLY
                            if (other.power ==  3)
                            {
                                if (distance < DUDE_DEADLY_BALL_INFLUENCE_RADIUS)
                                {
                                    // A linear falloff: full influence at distance 0 and 0 at the
                                    // radius. Example: radius 400, distance 100 gives 0.75 of the
                                    // influence.
                                    float influence = (DUDE_DEADLY_BALL_INFLUENCE_RADIUS - distance) / DUDE_DEADLY_BALL_INFLUENCE_RADIUS * DUDE_DEADLY_BALL_INFLUENCE;
                                    node.NodeAttributes[(int)NodeAttribute.DUDE1_DEADLY_BALL + i] += influence;
                                }
                            }
                            else if (distance < DUDE_BALL_INFLUENCE_RADIUS)
                            {
                                float influence = (DUDE_BALL_INFLUENCE_RADIUS - distance) / DUDE_BALL_INFLUENCE_RADIUS * DUDE_BALL_INFLUENCE;
                                node.NodeAttributes[(int)NodeAttribute.DUDE1_BALL + i] += influence;
                            }
                        }
                        else if (distance < DUDE_INFLUENCE_RADIUS)
                        {
                            float influence = (DUDE_INFLUENCE_RADIUS - distance) / DUDE_INFLUENCE_RADIUS * DUDE_INFLUENCE;
                            node.NodeAttributes[(int)NodeAttribute.DUDE1 + i] += influence;
                        }
                    }
                }

                // Iterate through all balls, and see if we can set the ball location attribute
                for (int i = 0; i < (int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT); i++)
                {
                    Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + i];

                    if (ball.active
                        && ball.carrier == null
                        && !ball.deadly
                        && !ball.respawning
                        && Nodes[(int)ball.FindPlatformUnderneathObject(game.selected_stage.Platforms)].Connections.Count != 0)
                    {
                        float distance = Vector2.Distance(ball.m_vPos, node.Platform.center);
                        if (node.Platform.id == ball.FindPlatformUnderneathObject(game.selected_stage.Platforms))
                        {
                            // The platform the ball is on gets double influence instead of the
                            // falloff value.
                            node.NodeAttributes[(int)NodeAttribute.BALL] += 2.0f * GameParams.instance.get(GameParams.ParameterRef.AI_BALL_INFLUENCE);
                        }
                        else if (distance < game.game_params.get(GameParams.ParameterRef.AI_BALL_INFLUENCE_RADIUS))
                        {
                            node.NodeAttributes[(int)NodeAttribute.BALL] += (game.game_params.get(GameParams.ParameterRef.AI_BALL_INFLUENCE_RADIUS) - distance)
                                / game.game_params.get(GameParams.ParameterRef.AI_BALL_INFLUENCE_RADIUS)
                                * game.game_params.get(GameParams.ParameterRef.AI_BALL_INFLUENCE);
                        }
                    }
                }
            }
        }

        private bool IsAttributeValid(PlayerIndex playerIndex, int attributeIndex)
        {
            // Always consider ourselves an obstacle
            if (attributeIndex == (int)NodeAttribute.DUDE1 + (int)playerIndex || 
                attributeIndex == (int)NodeAttribute.DUDE1_BALL + (int)playerIndex ||
                attributeIndex == (int)NodeAttribute.DUDE1_DEADLY_BALL + (int)playerIndex)
            {
                return false;
            }

            // Ignore teammates and dead players
            Dude player = (Dude)BaseGameComponent.instance.game_objects[(int)playerIndex];
            for (int i = 0; i < 4; i++)
            {
                Dude dude = (Dude)BaseGameComponent.instance.game_objects[i];
                // This also matches the querying player, since it shares its own team, which
                // overlaps the check above.
                if (player.team == dude.team || !dude.isAlive())
                {
                    if (attributeIndex == (int)NodeAttribute.DUDE1 + i || 
                        attributeIndex == (int)NodeAttribute.DUDE1_BALL + i || 
                        attributeIndex == (int)NodeAttribute.DUDE1_DEADLY_BALL + i)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
