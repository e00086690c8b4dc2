// Stand-in for UnityEngine.EventSystems' EventSystem, event data and handler interfaces (Unity engine, not available here): the selected object, with select and deselect events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        private GameObject selected;

        static EventSystem() { Host.ResetHooks += enabledSystems.Clear; }

        public static EventSystem current { get { return enabledSystems.FirstOrDefault(); } }
        public GameObject currentSelectedGameObject { get { return selected; } }

        // The old selection's IDeselectHandlers hear OnDeselect, then the new one's ISelectHandlers hear OnSelect.
        public void SetSelectedGameObject(GameObject selection)
        {
            if (selection == selected) return;
            var data = new BaseEventData(this);
            if (selected != null)
                foreach (IDeselectHandler h in Handlers<IDeselectHandler>(selected)) Host.Guard(() => h.OnDeselect(data));
            selected = selection;
            if (selection != null)
                foreach (ISelectHandler h in Handlers<ISelectHandler>(selection)) Host.Guard(() => h.OnSelect(data));
        }

        internal static List<T> Handlers<T>(GameObject g)
        {
            return g.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
        }

        private void OnEnable() { enabledSystems.Add(this); }
        private void OnDisable() { enabledSystems.Remove(this); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler { void OnCancel(BaseEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
}
