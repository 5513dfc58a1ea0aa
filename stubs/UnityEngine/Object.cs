// Stand-in for the Unity engine, which is not on this machine: the object model in plain form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Destroy takes effect at the end of the frame, as in Unity.
        internal static readonly List<GameObject> PendingDestroys = new List<GameObject>();

        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            CopyHierarchy(source, null, copies).name = source.name + "(Clone)";
            foreach (var pair in copies)
            {
                if (pair.Key is Component component)
                {
                    CopyFields(component, (Component)pair.Value, copies);
                }
            }
            return (T)copies[original];
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed in this stub, since a Component fails at this
            // cast, whereas Unity's Destroy also accepts a Component and removes just that
            // component.
            PendingDestroys.Add((GameObject)obj);
        }

        // Active objects only, in hierarchy order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Transform root in Transform.Roots.ToArray())
            {
                root.gameObject.Collect(found);
            }
            return found.ToArray();
        }

        private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { active = source.active };
            copy.transform.parent = parent;
            copies[source] = copy;
            foreach (Component component in source.Components)
            {
                copies[component] = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                CopyHierarchy(source.transform.GetChild(i).gameObject, copy.transform, copies);
            }
            return copy;
        }

        // Public and [SerializeField] fields are copied; references into the copied hierarchy point at the copies.
        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A public field is copied here even when it is marked NonSerialized or
                    // readonly, while Unity's serialization skips such fields.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(source), copies));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
            {
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            if (value is IList list)
            {
                var listCopy = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list)
                {
                    listCopy.Add(CopyValue(item, copies));
                }
                return listCopy;
            }
            // Any other reference value, such as an instance of a Serializable class, ends up
            // shared between original and clone here, whereas Unity gives the clone its own copy.
            return value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

    }

    public class MonoBehaviour : Component
    {
        private bool started;

        // Start once, then Update, through the script's own methods; an exception is logged and the frame goes on.
        internal void RunFrame()
        {
            try
            {
                if (!started)
                {
                    started = true;
                    GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(this, null);
                }
                GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        public bool active = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every object gets a RectTransform, so that a UI object's transform is one.
            transform = (Transform)AddComponent(typeof(RectTransform));
            Transform.Roots.Add(transform);
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.FirstOrDefault();
        }

        internal void Collect<T>(List<T> found)
        {
            if (active)
            {
                found.AddRange(Components.OfType<T>());
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.Collect(found);
                }
            }
        }
    }
}
