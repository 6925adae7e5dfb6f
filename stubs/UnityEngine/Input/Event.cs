// Stand-in for the Unity engine: IMGUI Event (key and mouse events queued by InputFeed, handed to OnGUI by the core loop).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8
    }

    public class Event
    {
        static readonly List<Event> s_queue = new List<Event>();

        public static Event current { get; internal set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public int button { get; set; }
        // GUI coordinates: origin top-left, y down.
        public Vector2 mousePosition { get; set; }

        internal static void Queue(Event e)
        {
            s_queue.Add(e);
        }

        // Core frame loop, OnGUI step: the queued events, then a Layout and a Repaint event; the queue is emptied.
        internal static List<Event> TakeFrameEvents()
        {
            List<Event> events = new List<Event>(s_queue);
            s_queue.Clear();
            Vector2 mouse = InputFeed.ToGuiPosition(Input.mousePosition);
            events.Add(new Event { type = EventType.Layout, mousePosition = mouse });
            events.Add(new Event { type = EventType.Repaint, mousePosition = mouse });
            return events;
        }

        internal static void Reset()
        {
            s_queue.Clear();
            current = null;
        }
    }
}
