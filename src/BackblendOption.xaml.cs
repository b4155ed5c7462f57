/*
 * Code-behind for the back blend option user control. On Loaded it sets DataContext to the
 * ViewModel dependency property, so its bindings resolve against that view model. The container
 * and event aggregator are filled through Unity [Dependency] injection when the control is built
 * by the container. BackblendConventionalResultOption only calls the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class BackblendConventionalResultOption : BackblendOption
    {
        public BackblendConventionalResultOption() : base()
        { }

    }
    public partial class BackblendOption : UserControl
    {
        public BackblendOption()
        {
            InitializeComponent();
            // DataContext is assigned on Loaded, not in the constructor, so a ViewModel set after
            // construction is picked up. The property has no change callback, so later ViewModel
            // changes do not update DataContext.
            this.Loaded += new RoutedEventHandler(BackblendOption_Loaded);

        }

        void BackblendOption_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// Filled only when the control is created or built up through Unity; otherwise it stays
        /// null.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get;
            set;
        }
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(BackblendOption),
             new UIPropertyMetadata(null));

    }
}
