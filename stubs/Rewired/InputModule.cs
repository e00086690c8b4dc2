// Stand-in for Rewired's RewiredStandaloneInputModule (Rewired input plugin, not available here): on the event system's
// object, it turns the players' UI actions into moves, submits and cancels on the selected object; only what the game's
// menus need.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        // While the event system is enabled and something is selected: a press of UIHorizontal or UIVertical moves,
        // else UISubmit submits; then UICancel cancels. A player whose "UI" maps are off reads nothing.
        private void Update()
        {
            EventSystem system = GetComponent<EventSystem>();
            if (system == null || !system.isActiveAndEnabled || system.currentSelectedGameObject == null) return;
            IList<Player> players = ReInput.players.Players;
            float x = 0, y = 0;
            foreach (Player p in players)
            {
                if (p.GetButtonDown("UIHorizontal")) x = p.GetAxisRaw("UIHorizontal");
                if (p.GetButtonDown("UIVertical")) y = p.GetAxisRaw("UIVertical");
            }
            var data = new BaseEventData(system);
            if (x != 0 || y != 0) Move(system, Mathf.Abs(x) > Mathf.Abs(y) ? new Vector2(Mathf.Sign(x), 0) : new Vector2(0, Mathf.Sign(y)));
            else if (players.Any(p => p.GetButtonDown("UISubmit")))
                foreach (ISubmitHandler h in EventSystem.Handlers<ISubmitHandler>(system.currentSelectedGameObject)) h.OnSubmit(data);
            if (players.Any(p => p.GetButtonDown("UICancel")) && system.currentSelectedGameObject != null)
                foreach (ICancelHandler h in EventSystem.Handlers<ICancelHandler>(system.currentSelectedGameObject)) h.OnCancel(data);
        }

        // A selected slider steps its value left and right by a tenth of its range; otherwise the selection goes to the active,
        // interactable Selectable that lies most nearly in the direction (Unity's automatic navigation: the largest
        // distance along the direction over the squared distance).
        private static void Move(EventSystem system, Vector2 direction)
        {
            Selectable from = system.currentSelectedGameObject.GetComponent<Selectable>();
            if (from == null) return;
            if (from is Slider slider && direction.x != 0 && slider.IsInteractable())
            {
                slider.value += direction.x * (slider.maxValue - slider.minValue) * 0.1f;
                return;
            }
            Selectable best = null;
            float bestScore = 0;
            foreach (Selectable s in Object.FindObjectsOfType<Selectable>())
            {
                if (s == from || !s.isActiveAndEnabled || !s.IsInteractable()) continue;
                Vector3 v = s.transform.position - from.transform.position;
                float along = direction.x * v.x + direction.y * v.y;
                if (along <= 0) continue;
                float score = along / (v.x * v.x + v.y * v.y);
                if (score > bestScore) { best = s; bestScore = score; }
            }
            if (best != null) system.SetSelectedGameObject(best.gameObject);
        }
    }
}
