// The host's input and output: each typed command becomes the pointer, gamepad or button events that Unity's input and
// UI would deliver, or the call a board or element system makes; what happens is printed. Commands are in README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Forge.Platform;
using Forge.Platform.Offline;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CraftCards.Example
{
    public static class Commands
    {
        /// <summary>
        /// Each drag sends this many OnDrag events, one engine frame apart, so a drag always takes
        /// this many frames whatever its distance.
        /// </summary>
        private const int DragSteps = 10;
        /// <summary>
        /// Exit and release move the pointer here rather than leaving it at the object's position.
        /// </summary>
        private static readonly Vector2 OffScreen = new Vector2(-500f, -500f);
        /// <summary>
        /// Objects that already carry the printing listeners. HashSet.Add returns false for an
        /// object already present, and that is what stops HookEvents from adding a second listener
        /// to the same object on later commands.
        /// </summary>
        private static readonly HashSet<UnityEngine.Object> _hooked = new HashSet<UnityEngine.Object>();
        /// <summary>
        /// The object between a drag and its drop or release; null when there is none. Unity's bool
        /// test on it also reads false once the object is destroyed.
        /// </summary>
        private static GameObject _dragged;

        public static void Run(string line)
        {
            // Empty words are dropped, so extra spaces do no harm, but no argument can hold a
            // space. Find ignores spaces in card names, which lets a name with spaces be typed as
            // one word.
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return;
            // Hooking runs before every command, so objects that the previous command created,
            // such as drawn cards or a reloaded scene, get listeners before they can fire.
            HookEvents();
            try
            {
                // A word that RunScene does not claim falls through to RunPlatform; if neither
                // claims it, the line is reported as unknown.
                if (!RunScene(a) && !RunPlatform(a)) Console.WriteLine($"unknown command: {line}");
            }
            catch (Exception e)
            {
                // A missing argument surfaces here as an index error and a bad number as a format
                // error. Only the message is printed, and the input loop goes on to the next line.
                Console.WriteLine($"can't run '{line}': {e.Message}");
            }
        }

        private static bool RunScene(string[] a)
        {
            switch (a[0])
            {
                case "wait":
                    // The seconds are rounded to a whole count of frames. With a frame of 0.02 s,
                    // "wait 0.5" steps 25 frames, and anything under half a frame steps none. The
                    // echo repeats the typed text, not the time actually stepped.
                    for (int i = (int)Math.Round(Number(a[1]) / Scenes.Frame); i > 0; i--) EngineLoop.Step(Scenes.Frame);
                    Console.WriteLine($"waited {a[1]} s");
                    return true;
                case "state": State(); return true;
                case "show": With(a[1], Show); return true;
                case "enter":
                    // The event carries the object's own position, and building it also moves the
                    // shared pointer there.
                    With(a[1], go => Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(Pointer(Screen(go)))));
                    return true;
                case "exit":
                    With(a[1], go => Send<IPointerExitHandler>(go, h => h.OnPointerExit(Pointer(OffScreen))));
                    return true;
                case "click":
                    With(a[1], go => Send<IPointerClickHandler>(go, h => h.OnPointerClick(Pointer(Screen(go)))));
                    return true;
                case "drag": With(a[1], go => Drag(go, new Vector2(Number(a[2]), Number(a[3])))); return true;
                case "drop": With(a[1], Drop); return true;
                case "release": EndDrag(OffScreen); return true;
                case "pad": With(a[1], go => Pad(go, a[2])); return true;
                // The short words map onto CardDragContext member names; any other word, including
                // a misspelt one, sets None.
                case "context":
                    WithCard(a[1], card => card.SetDragContext(Enum.Parse<CardDragContext>(a[2] switch
                    {
                        "slot" => "OverSlot", "merge" => "OverMergeTarget", "unit" => "OverUnit", _ => "None"
                    })));
                    return true;
                case "absorb":
                    // The target is x and y with z zero; the callback prints once the card reports
                    // the animation done.
                    WithCard(a[1], card => card.PlayAbsorbAnimation(new Vector3(Number(a[2]), Number(a[3])),
                        () => Console.WriteLine($"{CardName(card)} absorbed")));
                    return true;
                case "colors": WithCard(a[1], card => card.ApplyElementColors(Hex(a[2]), Hex(a[3]))); return true;
                // Only "on" pauses; any other word unpauses.
                case "pause": PauseState.SetPaused(a[1] == "on"); Console.WriteLine($"paused: {PauseState.IsPaused}"); return true;
                // With no deck in the scene, the draw is skipped and the line prints "deck" with
                // no count.
                case "draw": Scenes.Deck?.DrawCard(); return Done($"deck {Scenes.Deck?.RemainingCards}");
                // These when guards stop the case from matching in a scene without that object.
                // The word then goes to default and on to RunPlatform, which reports it unknown,
                // except "reset", which resets the platform instead.
                case "layout" when Scenes.Hand != null:
                    Scenes.Hand.layoutType = a[1] == "linear" ? HandLayoutType.Linear : HandLayoutType.Arc;
                    return Done($"layout {Scenes.Hand.layoutType}");
                // One frame is stepped after the reload, so the new scene has had an update before
                // the next command reads it.
                case "reset" when Scenes.Booster != null: Scenes.Booster.ResetScene(); EngineLoop.Step(Scenes.Frame); return Done("scene reloaded");
                case "reroll" when Scenes.Upgrade != null: Scenes.Upgrade.RerollOptions(); return Done("RerollOptions called");
                default: return false;
            }
        }

        private static bool RunPlatform(string[] a)
        {
            // This is read once per command, so a "register" changes what the file commands see
            // only from the next line on.
            var save = PlatformServiceLocator.CloudSave;
            switch (a[0])
            {
                case "register":
                    var service = new OfflinePlatformService();
                    service.Initialize();
                    PlatformServiceLocator.Register(service);
                    return Done($"platform {PlatformServiceLocator.Current.PlatformName}, ready: {PlatformServiceLocator.IsReady}");
                // When the platform is ready, these print nothing, because the || stops before
                // Done; the call is made either way.
                case "achieve": PlatformServiceLocator.UnlockAchievement(a[1]); return PlatformServiceLocator.IsReady || Done("platform not ready");
                case "stat": PlatformServiceLocator.IncrementStat(a[1], int.Parse(a[2])); return PlatformServiceLocator.IsReady || Done("platform not ready");
                case "reset": PlatformServiceLocator.Reset(); return Done($"ready: {PlatformServiceLocator.IsReady}");
                case "write" when save != null:
                    var bytes = Encoding.UTF8.GetBytes(a[2]);
                    // An optional fourth word is a version number that CloudSaveUtils puts into
                    // the bytes; without it, the plain UTF-8 text is written.
                    if (a.Length > 3) bytes = CloudSaveUtils.InjectVersion(int.Parse(a[3]), bytes);
                    return Done($"written: {save.WriteFile(a[1], bytes)}");
                case "read" when save != null:
                    var data = save.ReadFile(a[1]);
                    if (data == null) return Done($"{a[1]}: no file, save version {save.GetSaveVersion(a[1])}");
                    int version = CloudSaveUtils.ReadVersion(data);
                    // Version 0 is taken as unversioned data and decoded whole; any other version
                    // is stripped first, so only the text is printed.
                    var text = Encoding.UTF8.GetString(version == 0 ? data : CloudSaveUtils.StripVersion(data));
                    return Done($"{a[1]}: version {version}, save version {save.GetSaveVersion(a[1])}, text {text}");
                case "exists" when save != null: return Done($"{a[1]} exists: {save.FileExists(a[1])}");
                case "delete" when save != null: return Done($"deleted: {save.DeleteFile(a[1])}");
                // These are reached only when no cloud save is registered, because the guarded
                // cases above did not match.
                case "write": case "read": case "exists": case "delete": return Done("no platform registered");
                default: return false;
            }
        }

        /// <summary>
        /// Prints and returns true, so a case can print its result and claim the command in one
        /// return.
        /// </summary>
        private static bool Done(string message)
        {
            Console.WriteLine(message);
            return true;
        }

        /// <summary>Pointer down on the object, begin drag, then steps towards the target, a frame each.</summary>
        private static void Drag(GameObject go, Vector2 target)
        {
            var start = Screen(go);
            var data = Pointer(start);
            // pointerDrag tells the handlers which object is being dragged.
            data.pointerDrag = go;
            // Remembered for a later drop or release, which end the drag; a second drag before
            // either of them just replaces it.
            _dragged = go;
            Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            for (int i = 1; i <= DragSteps; i++)
            {
                // LerpUnclamped at i / DragSteps: from (0, 0) to (100, 200), the first OnDrag is
                // at (10, 20) and the tenth lands exactly on (100, 200).
                var step = Pointer(Vector2.LerpUnclamped(start, target, (float)i / DragSteps));
                step.pointerDrag = go;
                Send<IDragHandler>(go, h => h.OnDrag(step));
                // A frame between moves lets per-frame code, such as the tweens, run between drag
                // events.
                EngineLoop.Step(Scenes.Frame);
            }
        }

        private static void Drop(GameObject zone)
        {
            if (!_dragged) { Console.WriteLine("nothing is dragged"); return; }
            // The drop lands at the zone's position, and the drag then ends at that same point,
            // with OnDrop before OnEndDrag.
            var data = Pointer(Screen(zone));
            data.pointerDrag = _dragged;
            Send<IDropHandler>(zone, h => h.OnDrop(data));
            EndDrag(data.position);
        }

        private static void EndDrag(Vector2 position)
        {
            if (!_dragged) { Console.WriteLine("nothing is dragged"); return; }
            var data = Pointer(position);
            data.pointerDrag = _dragged;
            // Cleared before OnEndDrag goes out, so a later drop or release reports nothing
            // dragged even if a handler throws.
            var dragged = _dragged;
            _dragged = null;
            Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            Console.WriteLine($"released {dragged.name}");
        }

        private static void Pad(GameObject go, string action)
        {
            // A gamepad is plugged in on first use and stays, so scripts that check
            // Gamepad.current find one from then on.
            Gamepad.current ??= new Gamepad();
            // Select, deselect, submit and cancel carry no position, so the pointer is not moved.
            var data = new BaseEventData();
            switch (action)
            {
                case "select": Send<ISelectHandler>(go, h => h.OnSelect(data)); break;
                case "deselect": Send<IDeselectHandler>(go, h => h.OnDeselect(data)); break;
                case "submit": Send<ISubmitHandler>(go, h => h.OnSubmit(data)); break;
                case "cancel": Send<ICancelHandler>(go, h => h.OnCancel(data)); break;
                default: Console.WriteLine($"unknown pad action: {action}"); break;
            }
        }

        private static PointerEventData Pointer(Vector2 position)
        {
            // The shared Input System pointer is moved too, so Pointer.current and
            // Input.mousePosition match the event's position; each move also adds to the pointer's
            // delta.
            UnityEngine.InputSystem.Pointer.current.MoveTo(position);
            return new PointerEventData { position = position, button = PointerEventData.InputButton.Left };
        }

        private static void Send<T>(GameObject go, Action<T> deliver)
        {
            // Only components on the object itself are found. With none, a note is printed and
            // nothing is delivered.
            var handlers = go.GetComponents<T>();
            if (handlers.Length == 0) Console.WriteLine($"{go.name} has no {typeof(T).Name}");
            foreach (var handler in handlers) deliver(handler);
        }

        /// <summary>
        /// The world position is used as the screen point with z dropped, which fits the stub
        /// camera's one world unit per pixel.
        /// </summary>
        private static Vector2 Screen(GameObject go) => go.transform.position;

        /// <summary>The events that fire print a line: hooked before each command, on all that is there to fire them.</summary>
        private static void HookEvents()
        {
            // Where(_hooked.Add) records and filters in one pass: an object is added to the set
            // the first time it is seen and skipped every time after that.
            foreach (var card in UnityEngine.Object.FindObjectsOfType<CardInteraction>().Where(_hooked.Add))
            {
                card.OnCardClicked.AddListener(c => Console.WriteLine($"OnCardClicked {CardName(c)}"));
                card.OnCardDragEnded.AddListener(c => Console.WriteLine($"OnCardDragEnded {CardName(c)}"));
            }
            foreach (var zone in UnityEngine.Object.FindObjectsOfType<DropZone>().Where(_hooked.Add))
                zone.OnCardDropped.AddListener(c => Console.WriteLine($"OnCardDropped {zone.name} {CardName(c)}"));
            foreach (var pack in UnityEngine.Object.FindObjectsOfType<Demo.BoosterPack>().Where(_hooked.Add))
                pack.OnPackOpened.AddListener(() => Console.WriteLine("OnPackOpened"));
        }

        /// <summary>
        /// The order returned here is the numbering that State prints and Find accepts. Both ask
        /// afresh, so a number holds only while the set of cards is unchanged.
        /// </summary>
        public static CardInteraction[] Cards() => UnityEngine.Object.FindObjectsOfType<CardInteraction>();

        /// <summary>
        /// A card with no data, or with data that has no name, is shown by its object name.
        /// </summary>
        public static string CardName(CardInteraction card) => card.GetComponent<CardRenderer>().Data?.cardName ?? card.name;

        /// <summary>A card by its number in the state list or its name (spaces and case aside), else a scene object by name.</summary>
        public static GameObject Find(string name)
        {
            var cards = Cards();
            // Numbers are 1-based, as State prints them: "2" gives the second card. A number out
            // of range falls through to name matching.
            if (int.TryParse(name, out int n) && n >= 1 && n <= cards.Length) return cards[n - 1].gameObject;
            // Spaces and case are ignored on both sides, so "Fire Bolt" and "FIREBOLT" find the
            // same card; the first card that matches wins.
            string key = name.Replace(" ", "").ToLowerInvariant();
            var card = cards.FirstOrDefault(c => CardName(c).Replace(" ", "").ToLowerInvariant() == key);
            if (card) return card.gameObject;
            // The last resort is an exact, case-sensitive name match over every transform; it
            // gives null when nothing matches.
            return UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
        }

        private static void With(string name, Action<GameObject> action)
        {
            var go = Find(name);
            if (go) action(go);
            else Console.WriteLine($"no {name} here");
        }

        private static void WithCard(string name, Action<CardInteraction> action) =>
            With(name, go => { if (go.TryGetComponent<CardInteraction>(out var card)) action(card); else Console.WriteLine($"{name} is not a card"); });

        /// <summary>
        /// Searches the card and all its children, inactive ones included. First throws when no
        /// child has the name, and Run reports that.
        /// </summary>
        public static T Part<T>(Component card, string name) =>
            card.GetComponentsInChildren<Transform>(true).First(t => t.name == name).GetComponent<T>();

        private static void State()
        {
            int i = 0;
            foreach (var card in Cards())
            {
                var inner = Part<Transform>(card, "Inner");
                var rotation = card.VisualTarget.rotation;
                // This is the rotation about z in degrees, taken from the quaternion's parts.
                // Identity gives atan2(0, 1) = 0; a quarter turn about z (w = z = 0.707) gives
                // atan2(1, 0) = 90.
                float angle = MathF.Atan2(2f * (rotation.w * rotation.z + rotation.x * rotation.y),
                    1f - 2f * (rotation.y * rotation.y + rotation.z * rotation.z)) * 180f / MathF.PI;
                var group = card.GetCanvasGroup();
                // F uses the invariant culture, so decimals print with a dot whatever the
                // machine's locale.
                Console.WriteLine(F("{0} {1} {2}: at {3} rot {4:F1} scale {5:F3} order {6} hover {7} drag {8} alpha {9:F2} raycasts {10}",
                    ++i, card.transform.parent.name, CardName(card), inner.position, angle, inner.lossyScale.x,
                    card.GetCurrentSortingOrder(), card.IsHovering, card.IsDragging, group.alpha, group.blocksRaycasts));
            }
            if (Scenes.Deck) Console.WriteLine($"deck {Scenes.Deck.RemainingCards}");
            if (Scenes.Pack)
                Console.WriteLine(F("pack shown {0} alpha {1:F2} scale {2:F2} top {3} flash {4:F2}", Scenes.Pack.gameObject.activeSelf,
                    Scenes.Pack.GetComponent<CanvasGroup>().alpha, Scenes.Pack.transform.localScale.x,
                    ((RectTransform)Scenes.Pack.transform.GetChild(1)).anchoredPosition, Scenes.Flash.color.a));
        }

        private static void Show(GameObject go)
        {
            var card = go.GetComponent<CardRenderer>();
            // An object without a renderer, or whose renderer holds no data, prints one line and
            // stops.
            if (!card || card.Data == null) { Console.WriteLine($"{go.name} shows no card"); return; }
            var art = card.IllustrationImage.rectTransform;
            Console.WriteLine($"{Part<TMP_Text>(card, "Name").text}: \"{Part<TMP_Text>(card, "Description").text}\" cost \"{Part<TMP_Text>(card, "Cost").text}\"");
            Console.WriteLine($"  gem {Part<Image>(card, "Gem").color} icon {Part<Transform>(card, "GemIcon").gameObject.activeSelf}" +
                $" frame {Part<Image>(card, "Frame").color} background {Part<Image>(card, "Background").color}");
            Console.WriteLine($"  art {(card.Data.isFullArt ? "full" : "regular")} size {art.sizeDelta} at {art.anchoredPosition}");
            Console.WriteLine(F("  containers top x{0:F2} {1} middle x{2:F2} {3} bottom x{4:F2}", Part<Transform>(card, "Top").localScale.x,
                Part<Image>(card, "TopBackground").color, Part<Transform>(card, "Middle").localScale.x,
                Part<Image>(card, "MiddleBackground").color, Part<Transform>(card, "Bottom").localScale.x));
            var holo = Part<Image>(card, "Holo");
            if (!holo.gameObject.activeSelf) Console.WriteLine("  holo off");
            else
            {
                // With no material, each m? term prints empty, the texture check prints False and
                // Vector gives zeros, so the holo line still prints.
                var m = holo.material;
                Console.WriteLine(F("  holo on colour {0} alpha {1:F2} texture {2} offset ({3:F3}, {4:F3}) tiling ({5:F2}, {6:F2})" +
                    " brightness {7:F2} scanlines {8:F0} rim {9:F2}", holo.color, holo.color.a, m?.GetTexture(Shader.PropertyToID("_HoloTex")) != null,
                    Vector(m, "_HoloOffset").x, Vector(m, "_HoloOffset").y, Vector(m, "_HoloTiling").x, Vector(m, "_HoloTiling").y,
                    m?.GetFloat(Shader.PropertyToID("_Brightness")), m?.GetFloat(Shader.PropertyToID("_Scanlines")),
                    m?.GetFloat(Shader.PropertyToID("_RimStrength"))));
            }
            var stats = Part<Transform>(card, "Stats");
            // Joins the text of the TMP_Text components under Stats with spaces; an inactive Stats
            // prints "none".
            Console.WriteLine($"  stats {(stats.gameObject.activeSelf ? string.Join(" ", stats.GetComponentsInChildren<TMP_Text>().Select(t => t.text)) : "none")}");
        }

        private static Vector4 Vector(Material m, string property) => m == null ? default : m.GetVector(Shader.PropertyToID(property));

        private static string F(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        /// <summary>
        /// Parsed with the invariant culture, so "0.5" works on any machine and a comma is not
        /// taken as a decimal point.
        /// </summary>
        private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static Color Hex(string rrggbb)
        {
            // The leading # is optional. "#FF8000" gives 0xFF8000: red 255/255 = 1, green 128/255
            // ≈ 0.502, blue 0.
            int v = int.Parse(rrggbb.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
        }
    }
}
