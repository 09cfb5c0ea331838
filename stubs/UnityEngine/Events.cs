// Stand-in for Unity (not Unity's code): UnityEvents, the EventSystems handlers and event data, and the Input System's
// pointer and gamepad. The host moves the one pointer (Pointer.MoveTo) and plugs a gamepad in (Gamepad.current).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void Invoke() { foreach (var call in _calls.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in _calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's BaseEventData and PointerEventData take an EventSystem in their constructors; here
    /// they are built without one, and PointerEventData keeps only position, button and
    /// pointerDrag.
    /// </summary>
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}

namespace UnityEngine.InputSystem.Controls
{
    public sealed class AxisControl
    {
        private readonly float _value;
        internal AxisControl(float value) { _value = value; }
        public float ReadValue() => _value;
    }

    public sealed class Vector2Control
    {
        internal Vector2 value;
        public AxisControl x => new AxisControl(value.x);
        public Vector2 ReadValue() => value;
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class Pointer
    {
        public static Pointer current { get; } = new Pointer();

        public Vector2Control position { get; } = new Vector2Control();
        /// <summary>How far the pointer moved this frame.</summary>
        public Vector2Control delta { get; } = new Vector2Control();

        /// <summary>Stand-in only: the host moves the pointer.</summary>
        public void MoveTo(Vector2 screenPosition)
        {
            delta.value += screenPosition - position.value;
            position.value = screenPosition;
        }

        internal void EndFrame() => delta.value = Vector2.zero;
    }

    public class Gamepad
    {
        /// <summary>Null until the host plugs one in.</summary>
        public static Gamepad current { get; set; }
    }
}

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => InputSystem.Pointer.current.position.ReadValue();
    }
}
