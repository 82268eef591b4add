/*
 * Keeps a short waypoint list from a transform to a goal on the NavMesh, reporting which way to
 * move and how long the route is. GetNavMoveDirectionToPoint rebuilds the route at most once per
 * second. Between rebuilds it only drops reached waypoints, and DistByNav stays the summed length
 * of what remains. When no route is found the list is empty, and callers get the straight
 * direction to the goal.
 */
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.AI
{
    public class PathFinderHelper
    {
        List<Vector3> _path = new List<Vector3>();

        float _nextTimeUpdateNVPath = 0;

        float _distByNav = 0;

        bool _forceAddEndPoint = true;

        Transform transOfAgent;

        bool _noDistWhenNoPath = false;

        public PathFinderHelper(Transform agent, bool noDistWhenNoPath = false)
        {
            transOfAgent = agent;
            _noDistWhenNoPath = noDistWhenNoPath;
        }

        public float DistByNav
        {
            get { return _distByNav;  }
        }

        public bool ForceAddEndPoint
        {
            get { return _forceAddEndPoint; }
            set { _forceAddEndPoint = value;}
        }

        public Vector3 GetNavMoveDirectionToPoint(Vector3 point)
        {

            if (Time.time < _nextTimeUpdateNVPath)
            {
                if (CheckPathComplited())
                    return (point - transOfAgent.position).normalized;
                return (_path[0] - transOfAgent.position).normalized;
            }
            _path.Clear();

            _path.Clear();
            // Fallback distance if no route is found: straight-line, or 0 when noDistWhenNoPath is
            // set.
            _distByNav = Vector3.Distance(point, transOfAgent.position);
            if(_noDistWhenNoPath)
                _distByNav = 0;
            NavMeshPath path = new NavMeshPath();
            NavMeshHit hit;
            NavMeshHit hitA;
            // Both ends must lie within 3 units of the NavMesh, using area mask 1.
            if (NavMesh.SamplePosition(point, out hit, 3, 1) && NavMesh.SamplePosition(transOfAgent.position, out hitA, 3, 1))
            {
                if (NavMesh.CalculatePath(hitA.position, hit.position, 1, path))
                {
                    // Partial paths whose last corner stops 1 unit or more short of the sampled
                    // goal are rejected, leaving the list empty.
                    if (Vector3.Distance(path.corners[path.corners.Length - 1], hit.position) < 1)
                    {
                        // The agent's own position comes first and is removed by
                        // CheckPathComplited in this same call, being within 1 unit.
                        _path.Add(transOfAgent.position);
                        _path.Add(hitA.position);

                        _path.AddRange(path.corners);
                        if(_forceAddEndPoint)
                            _path.Add(point);
                        RecalcPathLength();
                    }
                }
            }
            _nextTimeUpdateNVPath = Time.time + 1;
            if (CheckPathComplited())
                return (point - transOfAgent.position).normalized;
            return (_path[0] - transOfAgent.position).normalized;
        }

        /// <summary>
        /// Removes leading waypoints within 1 unit (squared distance under 1), recomputes the
        /// length if any went, and reports true when none remain.
        /// </summary>
        bool CheckPathComplited()
        {
            bool hisPoint = false;
            while (_path.Count > 0 && (_path[0] - transOfAgent.position).sqrMagnitude < 1)
            {
                _path.RemoveAt(0);
                hisPoint = true;
            }
            if (hisPoint)
            {
                RecalcPathLength();
            }
            if (_path.Count == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Sums segment lengths from the agent through each waypoint. For example, an agent at the
        /// origin with waypoints (3,0,4) and (3,0,10) gives 5 + 6 = 11.
        /// </summary>
        void RecalcPathLength()
        {
            Vector3 prevPoint = transOfAgent.position;
            _distByNav = 0;
            foreach (var p in _path)
            {
                _distByNav += Vector3.Distance(prevPoint, p);
                prevPoint = p;
            }
        }
    }
}
