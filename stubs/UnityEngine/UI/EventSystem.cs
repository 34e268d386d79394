// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current event system and the
// "is the pointer over the UI" question. There is no UI raycasting: the pointer is never over
// the UI, and the host runs drags (Drag).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // The first live EventSystem of the scene (null when there is none).
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = Engine.Live<EventSystem>().FirstOrDefault();
                return s_Current;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { }

        public bool IsPointerOverGameObject(int pointerId) { return false; }

        // Host-facing: a whole drag and drop of a UI element, in Unity's order: OnBeginDrag and
        // OnDrag on the dragged object's handlers, then OnDrop on the drop target's (or its
        // nearest parent's) handlers, then OnEndDrag. The pointer ends on the drop target.
        public static void Drag(GameObject dragged, GameObject dropTarget)
        {
            GameObject dragHandler = FindHandler<IDragHandler>(dragged);
            if (dragHandler == null) return;
            var data = new PointerEventData(current);
            data.position = dragHandler.transform.position;
            Execute<IBeginDragHandler>(dragHandler, h => h.OnBeginDrag(data));
            if (dropTarget != null) data.position = dropTarget.transform.position;
            Execute<IDragHandler>(dragHandler, h => h.OnDrag(data));
            GameObject dropHandler = FindHandler<IDropHandler>(dropTarget);
            if (dropHandler != null) Execute<IDropHandler>(dropHandler, h => h.OnDrop(data));
            Execute<IEndDragHandler>(dragHandler, h => h.OnEndDrag(data));
        }

        // The object itself or its nearest parent that has an active handler of that kind.
        static GameObject FindHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            var list = new List<T>();
            foreach (Component c in go.GetComponents<Component>())
            {
                var behaviour = c as Behaviour;
                if (c is T && (behaviour == null || behaviour.isActiveAndEnabled)) list.Add(c as T);
            }
            return list;
        }

        // As Unity's ExecuteEvents: an exception in a handler is logged and the drag goes on.
        static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            foreach (T handler in Handlers<T>(go))
            {
                try { call(handler); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
