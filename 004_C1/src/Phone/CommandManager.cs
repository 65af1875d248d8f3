using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.Phone
{
    /// <summary>
    /// Holds the command bindings of element types and the types whose commands may be named in
    /// markup ("OwnerType.Name"), and routes <see cref="C1Command"/>s through the bindings.
    /// </summary>
    public static class CommandManager
    {
        private static readonly List<KeyValuePair<Type, CommandBinding>> s_classBindings = new List<KeyValuePair<Type, CommandBinding>>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>
        /// Occurs when <see cref="InvalidateRequerySuggested"/> is called; the commands'
        /// CanExecuteChanged handlers are added here.
        /// </summary>
        public static event EventHandler RequerySuggested;

        /// <summary>
        /// Binds a command for every element of the type (and of the types derived from it); the
        /// type's commands may then be named in markup, and the elements that named them early get
        /// them now.
        /// </summary>
        public static void RegisterClassCommandBinding(Type type, CommandBinding commandBinding)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (commandBinding == null) throw new ArgumentNullException("commandBinding");
            lock (s_classBindings)
            {
                s_classBindings.Add(new KeyValuePair<Type, CommandBinding>(type, commandBinding));
            }
            RegisterType(type);
            CommandExtensions.ResolveDeferredCommands();
            CommandExtensions.UpdateCanExecute();
        }

        /// <summary>
        /// Asks the commands' users (buttons with a command, menu items) whether the commands can
        /// execute now.
        /// </summary>
        public static void InvalidateRequerySuggested()
        {
            CommandExtensions.ResolveDeferredCommands();
            CommandExtensions.UpdateCanExecute();
            var handler = RequerySuggested;
            if (handler != null) handler(null, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the registered type of the name (short or full), or null.
        /// </summary>
        public static Type GetRegisteredType(string typeName)
        {
            if (typeName == null) return null;
            Type type;
            lock (s_types)
            {
                return s_types.TryGetValue(typeName, out type) ? type : null;
            }
        }

        internal static void RegisterType(Type type)
        {
            lock (s_types)
            {
                s_types[type.Name] = type;
                s_types[type.FullName] = type;
            }
        }

        /// <summary>
        /// Hands each binding of the command that an element on the route from the target to the
        /// root has (through its type) to the handler, until the arguments are handled.
        /// </summary>
        internal static void Route(ICommand command, UIElement target, C1RoutedEventArgs args, Action<CommandBinding, UIElement> handler)
        {
            for (DependencyObject d = target; d != null && !args.Handled; d = GetParent(d))
            {
                var element = d as UIElement;
                if (element == null) continue;
                foreach (var binding in BindingsOf(element, command))
                {
                    handler(binding, element);
                    if (args.Handled) break;
                }
            }
        }

        private static List<CommandBinding> BindingsOf(UIElement element, ICommand command)
        {
            var bindings = new List<CommandBinding>();
            lock (s_classBindings)
            {
                foreach (var entry in s_classBindings)
                {
                    if (entry.Value.Command == command && entry.Key.IsInstanceOfType(element))
                        bindings.Add(entry.Value);
                }
            }
            return bindings;
        }

        private static DependencyObject GetParent(DependencyObject d)
        {
            var parent = d is Visual ? VisualTreeHelper.GetParent(d) : null;
            var element = d as FrameworkElement;
            return parent ?? (element != null ? element.Parent : null);
        }
    }
}
