// Stand-in for Caliburn.Micro's WPF platform part (served only at a version whose API the tool does
// not use): the bootstrapper, the window manager and the platform provider, with only what the tool calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public static class AssemblySource
    {
        public static readonly List<Assembly> Instance = new();
    }

    public abstract class BootstrapperBase
    {
        protected void Initialize()
        {
            PlatformProvider.Current = new XamlPlatformProvider();
            IoC.GetInstance = GetInstance;
            AssemblySource.Instance.AddRange(SelectAssemblies());
            Application.Current.Startup += OnStartup;
            Application.Current.DispatcherUnhandledException += OnUnhandledException;
            Configure();
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key) => Activator.CreateInstance(service);

        protected virtual IEnumerable<Assembly> SelectAssemblies() => new[] { Assembly.GetEntryAssembly() };

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        protected Task DisplayRootViewForAsync<TViewModel>() =>
            IoC.Get<IWindowManager>().ShowWindowAsync(IoC.Get<TViewModel>());
    }

    public interface IWindowManager
    {
        Task<bool?> ShowDialogAsync(object rootModel);

        Task ShowWindowAsync(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        public async Task<bool?> ShowDialogAsync(object rootModel) => (await CreateWindowAsync(rootModel)).ShowDialog();

        public async Task ShowWindowAsync(object rootModel) => (await CreateWindowAsync(rootModel)).Show();

        private static async Task<Window> CreateWindowAsync(object rootModel)
        {
            var view = CreateView(rootModel);
            var window = view as Window ?? new Window
            {
                Content = view,
                DataContext = rootModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            // Binds the title always and casts the model to IActivate and IDeactivate;
            // Caliburn.Micro's WindowManager keeps a title the view sets and skips activation for
            // models without those interfaces.
            window.SetBinding(Window.TitleProperty, nameof(IHaveDisplayName.DisplayName));
            await ((IActivate)rootModel).ActivateAsync(CancellationToken.None);
            window.Closed += async (_, _) => await ((IDeactivate)rootModel).DeactivateAsync(true, CancellationToken.None);
            return window;
        }

        /// <summary>
        /// Creates the view named like the view model ("...ViewModel" -> "...View") and binds it.
        /// </summary>
        private static FrameworkElement CreateView(object viewModel)
        {
            string viewName = viewModel.GetType().FullName!.Replace("ViewModel", "View");
            // A missing view throws here, while Caliburn.Micro's ViewLocator returns a TextBlock
            // saying the view cannot be found.
            var viewType = AssemblySource.Instance.Select(a => a.GetType(viewName)).First(t => t != null);
            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            viewType.GetMethod("InitializeComponent")?.Invoke(view, null);
            view.DataContext = viewModel;
            BindChildren(view, viewModel);
            ((IViewAware)viewModel).AttachView(view, null);
            return view;
        }

        /// <summary>
        /// Binds the named elements to the view model's members of the same name.
        /// </summary>
        private static void BindChildren(DependencyObject parent, object viewModel)
        {
            var type = viewModel.GetType();
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<FrameworkElement>())
            {
                var property = child.Name.Length == 0 ? null : type.GetProperty(child.Name);
                switch (child)
                {
                    case ToggleButton toggleButton when property != null:
                        toggleButton.SetBinding(ToggleButton.IsCheckedProperty, child.Name);
                        break;
                    case ButtonBase button when type.GetMethod(child.Name) is { } method:
                        button.Click += (_, _) => method.Invoke(viewModel, null);
                        if (type.GetProperty("Can" + child.Name) != null)
                        {
                            button.SetBinding(UIElement.IsEnabledProperty, "Can" + child.Name);
                        }
                        break;
                    case ContentControl content when property != null:
                        // The child view is built once from the current value; Caliburn.Micro
                        // binds the content so that it follows later changes of the property.
                        content.Content = CreateView(property.GetValue(viewModel));
                        continue;
                    case ItemsControl items when property != null:
                        items.SetBinding(ItemsControl.ItemsSourceProperty, child.Name);
                        break;
                    case TextBlock text when property != null:
                        text.SetBinding(TextBlock.TextProperty, child.Name);
                        break;
                }

                BindChildren(child, viewModel);
            }
        }
    }

    /// <summary>
    /// Runs Caliburn's UI-thread calls on the WPF dispatcher and closes views' windows.
    /// </summary>
    public class XamlPlatformProvider : IPlatformProvider
    {
        private static Dispatcher Dispatcher => Application.Current.Dispatcher;

        public bool InDesignMode => false;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action) => Dispatcher.BeginInvoke(action);

        public void OnUIThread(Action action) => Dispatcher.Invoke(action);

        public Task OnUIThreadAsync(Func<Task> action) => Dispatcher.InvokeAsync(action).Task.Unwrap();

        /// <summary>
        /// Both run the handler at once; Caliburn.Micro waits for Loaded when the view is not
        /// loaded yet, and for the next LayoutUpdated event.
        /// </summary>
        public void ExecuteOnFirstLoad(object view, Action<object> handler) => handler(view);

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler) => handler(view);

        public object GetFirstNonGeneratedView(object view) => view;

        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) => _ =>
        {
            foreach (var window in views.OfType<DependencyObject>().Select(Window.GetWindow).Where(w => w != null))
            {
                if (dialogResult.HasValue)
                {
                    window.DialogResult = dialogResult;
                }
                else
                {
                    window.Close();
                }
            }

            return Task.CompletedTask;
        };
    }
}
