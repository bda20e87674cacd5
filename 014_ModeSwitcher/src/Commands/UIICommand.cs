/*
 * Wraps one delegate of a chosen signature as a WPF ICommand. Each constructor fills only the
 * field that matches its delegate type and leaves the rest null. A command therefore serves only
 * the Execute overload that pairs with the constructor it was built with. Execute(object) covers
 * the plain and callback forms, and the typed overloads forward straight to their delegate.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Drawing;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using Point = System.Windows.Point;


namespace ModeSwitcher.Commands
{
    class UIICommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public Action _action;
        public Action<Action> _actionDelegateFunction;
        public Action<Window, Canvas, IntPtr, Action> _thumbnailonloadaction;
        public Action<Point, Rectangle> _thumbnailSelectApp;
        public Action<Point> _actionPoint;
        public Action<Window> _eulaDisplaySettingsChangedAction;
        public Action<TextBlock> _textblockAction;

        public UIICommand(Action action)
        {
            _action = action;
        }

        public UIICommand(Action<Action> action)
        {
            _actionDelegateFunction = action;
        }

        public UIICommand(Action<Window, Canvas, IntPtr, Action> action)
        {
            _thumbnailonloadaction = action;
        }
        public UIICommand(Action<Point, Rectangle> action)
        {
            _thumbnailSelectApp = action;
        }

        public UIICommand(Action<Point> action)
        {
            _actionPoint = action;
        }

        public UIICommand(Action<Window> action)
        {
            _eulaDisplaySettingsChangedAction = action;
        }

        public UIICommand(Action<TextBlock> action)
        {
            _textblockAction = action;
        }
        
        /// <summary>
        /// Always returns true, so controls bound to the command stay enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// A null parameter runs the parameterless action. Otherwise the runtime type's simple name
        /// must be exactly "Action". A plain Action is passed on to the callback delegate, but an
        /// Action&lt;T&gt; (whose name is "Action`1") or any other object is ignored without error.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter == null)
            {
                _action();
            }
            else if (parameter.GetType().Name == "Action")
            {
                Action actionParam = (Action)parameter;
                _actionDelegateFunction(actionParam);
            }
        }
        /// <summary>
        /// Like the other typed overloads, this needs the matching constructor to have been used.
        /// Otherwise the field is null and the call throws NullReferenceException.
        /// </summary>
        public void Execute(Point point)
        {
            _actionPoint(point);
        }

        public void Execute(Window window)
        {
            _eulaDisplaySettingsChangedAction(window);
        }

        public void Execute(TextBlock textblock)
        {
            _textblockAction(textblock);
        }

        public void Execute(Window thumbnailwindow, Canvas maincanvas, IntPtr handle, Action action)
        {
            _thumbnailonloadaction(thumbnailwindow, maincanvas, handle, action);
        }

        public void Execute(Point point, Rectangle selectedapparea)
        {
            _thumbnailSelectApp(point, selectedapparea);
        }
    }
}
