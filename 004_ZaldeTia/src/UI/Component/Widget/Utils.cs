/*
 * Defines the payloads passed with widget events: the widget alone, the widget plus a rectangle, a
 * created widget with its rectangle and title, and a settings change carrying an entity.
 * WidgetAction pairs a menu title with a callback that receives the widget. WidgetPlace turns each
 * action into a context-menu item that calls back with its own widget.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Widget;
using ZaldeTia.UI.Component;

namespace ZaldeTia.UI.Component.Widget
{
    public class WidgetEventArgs
    {
        public IWidget Widget { get; }
        public WidgetEventArgs(IWidget widget)
        {
            Widget = widget;
        }
    }


    public class WidgetRectangleEventArgs : WidgetEventArgs
    {
        public System.Drawing.Rectangle Rectangle { get; }

        public WidgetRectangleEventArgs(IWidget widget,
                                        System.Drawing.Rectangle rectangle) : base(widget)
        {
            Rectangle = rectangle;
        }
    }


    public class WidgetCreatedEventArgs : WidgetEventArgs
    {
        public System.Drawing.Rectangle Rectangle { get; }
        public string Title { get; }

        public WidgetCreatedEventArgs(IWidget widget, System.Drawing.Rectangle rectangle, string title) : base(widget)
        {
            Rectangle = rectangle;
            Title = title;
        }
    }


    public class WidgetSettingsChangedEventArgs : WidgetEventArgs
    {
        public WidgetEntity Entity { get; }
        /// <summary>
        /// Handled and Error are the only settable members in these types, letting a handler write
        /// a result back into the shared args object.
        /// </summary>
        public bool Handled { get; set; } = false;
        public Exception Error { get; set; } = null;

        public WidgetSettingsChangedEventArgs(IWidget widget, WidgetEntity entity) : base(widget)
        {
            Entity = entity;
        }
    }


    public class WidgetAction
    {
        public string Title { get; }
        /// <summary>
        /// Invoked with the widget of the place whose menu item was clicked.
        /// </summary>
        public Action<IWidget> Action { get; }

        public WidgetAction(string title, Action<IWidget> action)
        {
            Title = title;
            Action = action;
        }
    }
}
