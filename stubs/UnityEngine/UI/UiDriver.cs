// Stand-in for Unity's input module and a person's eyes: touches sent through the event handlers as a finger gives them, and the screen's texts read back.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UiDriver
    {
        // A tap: pointer down on the first object up the parent chain that takes it, pointer up there, and a click when
        // that object is also the first click handler up the chain (as Unity's input module decides).
        public static bool Click(GameObject go)
        {
            if (!Touchable(go))
            {
                return false;
            }
            PointerEventData data = Press(go);
            return Release(go, data, true);
        }

        // A finger put on the object, moved by delta and lifted: begin-drag, drag and end-drag go to the first drag
        // handler up the chain; a press elsewhere is released when the drag begins and then gets no click.
        public static void Drag(GameObject go, Vector2 delta)
        {
            PointerEventData data = Press(go);
            GameObject dragged = GetEventHandler<IDragHandler>(go);
            bool eligibleForClick = true;
            data.position = data.pressPosition + delta;
            data.delta = delta;
            if (dragged != null)
            {
                Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
                if (data.pointerPress != dragged)
                {
                    Release(go, data, false);
                    eligibleForClick = false;
                }
                Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            }
            Release(go, data, eligibleForClick);
            if (dragged != null)
            {
                Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            }
        }

        // A finger put on the slider, moved until it reads value, and lifted.
        public static void Slide(Slider slider, float value)
        {
            PointerEventData data = Press(slider.gameObject);
            slider.value = value;
            Release(slider.gameObject, data, false);
        }

        // A tap on the field, then the text typed and the edit ended; a read-only or non-interactable field takes no text.
        public static bool Type(InputField field, string text)
        {
            Click(field.gameObject);
            if (!field.IsActive() || !field.IsInteractable() || field.readOnly)
            {
                return false;
            }
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        // The first active and enabled T, in hierarchy order, on an object whose path is name or ends with "/" + name.
        public static T FindActive<T>(string name) where T : Component
        {
            T found = null;
            Walk((t, path) =>
            {
                if (found == null && (path == name || path.EndsWith("/" + name)))
                {
                    foreach (T c in t.GetComponents<T>())
                    {
                        if (found == null && Usable(c))
                        {
                            found = c;
                        }
                    }
                }
            });
            return found;
        }

        // The object named name (a path suffix) whose parent is active, itself active or not: a place a finger can move
        // onto, as the gap a hidden card leaves.
        public static Transform FindPlace(string name)
        {
            Transform found = null;
            Walk((t, path) =>
            {
                if (found == null && (path == name || path.EndsWith("/" + name)))
                {
                    found = t;
                }
            }, true);
            return found;
        }

        // The screen as a person reads it, in hierarchy order: every active, enabled Text with its text, and the
        // buttons, toggles and input fields that can be touched, each with its object's path.
        public static List<string> DumpScreen()
        {
            List<string> lines = new List<string>();
            Walk((t, path) =>
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (!Usable(c))
                    {
                        continue;
                    }
                    if (c is Text text && !string.IsNullOrEmpty(text.text))
                    {
                        lines.Add(path + ": " + text.text.Replace("\n", "\\n"));
                    }
                    else if (c is Button)
                    {
                        lines.Add(path + " [button]");
                    }
                    else if (c is Toggle toggle)
                    {
                        lines.Add(path + (toggle.isOn ? " [toggle on]" : " [toggle off]"));
                    }
                    else if (c is InputField)
                    {
                        lines.Add(path + " [input]");
                    }
                    else if (c is Slider slider)
                    {
                        lines.Add(path + " [slider " + slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "]");
                    }
                }
            });
            return lines;
        }

        // Active objects, and with places also each inactive object whose parent is active.
        private static void Walk(Action<Transform, string> visit, bool places = false)
        {
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                Walk(root.transform, root.name, visit, places);
            }
        }

        private static void Walk(Transform t, string path, Action<Transform, string> visit, bool places)
        {
            if (!t.gameObject.activeSelf)
            {
                if (places)
                {
                    visit(t, path);
                }
                return;
            }
            visit(t, path);
            // Siblings of one name are told apart as a person would point at them: the second is "name[2]", and so on.
            Dictionary<string, int> seen = new Dictionary<string, int>();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                int n = seen[child.name] = seen.TryGetValue(child.name, out int before) ? before + 1 : 1;
                Walk(child, path + "/" + child.name + (n > 1 ? "[" + n + "]" : ""), visit, places);
            }
        }

        private static PointerEventData Press(GameObject go)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            Vector3 p = go.transform.position;
            data.position = new Vector2(p.x, p.y);
            data.pressPosition = data.position;
            data.button = PointerEventData.InputButton.Left;
            data.pointerEnter = go;
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(go);
            return data;
        }

        private static bool Release(GameObject go, PointerEventData data, bool eligibleForClick)
        {
            GameObject pressed = data.pointerPress;
            data.pointerPress = null;
            if (pressed == null)
            {
                return false;
            }
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (!eligibleForClick || pressed != GetEventHandler<IPointerClickHandler>(go))
            {
                return false;
            }
            data.pointerPress = pressed;
            Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            data.pointerPress = null;
            return true;
        }

        // A touch passes through an object under a CanvasGroup that blocks no raycasts, as Unity's raycaster does.
        public static bool Touchable(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.TryGetComponent(out CanvasGroup group))
                {
                    if (!group.blocksRaycasts)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        private static bool Usable(Component c)
        {
            Behaviour b = c as Behaviour;
            return c != null && (b == null || (b.enabled && b.gameObject.activeInHierarchy));
        }

        private static bool CanHandle<T>(GameObject go) where T : class
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T && Usable(c))
                {
                    return true;
                }
            }
            return false;
        }

        // A script's exception is printed and the rest goes on, as Unity's ExecuteEvents does.
        private static bool Execute<T>(GameObject go, Action<T> call) where T : class
        {
            bool handled = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T handler && Usable(c))
                {
                    handled = true;
                    try
                    {
                        call(handler);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                    }
                }
            }
            return handled;
        }

        private static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (CanHandle<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, call))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
