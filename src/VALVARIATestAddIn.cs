using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The plainest plug-in: it lets the host's plug-in list and window be tried with a control
    /// that only says which plug-in it is.
    /// </summary>
    public class VALVARIATestAddIn : IValvariaPlugIn
    {
        #region IValvariaPlugIn Members

        /// <summary>
        /// The name the host lists the plug-in under.
        /// </summary>
        public string Name
        {
            get { return "Test Add-In"; }
        }

        /// <summary>
        /// A control that shows the plug-in's name.
        /// </summary>
        public IValvariaGenericWindowContent CreateControl()
        {
            return new TestAddInControl(Name);
        }

        #endregion

        /// <summary>
        /// The test plug-in's control: its name as text; it may always close.
        /// </summary>
        private class TestAddInControl : UserControl, IValvariaGenericWindowContent
        {
            public TestAddInControl(string name)
            {
                Content = new TextBlock { Text = name };
            }

            public bool CanClose()
            {
                return true;
            }

            public Control GetUI()
            {
                return this;
            }
        }
    }
}
