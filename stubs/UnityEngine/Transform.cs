// Stand-in for the Unity engine, which is not on this machine: positions are kept as set, with no hierarchy math.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        // Objects with no parent: the scene's roots, in the order they were made.
        internal static readonly List<Transform> Roots = new List<Transform>();
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 localScale = Vector3.one;

        public int childCount => children.Count;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                (parentTransform == null ? Roots : parentTransform.children).Remove(this);
                parentTransform = value;
                (value == null ? Roots : value.children).Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 sizeDelta;
    }
}
