namespace Frontend.Views
{
    /// <summary>
    /// The wizard's window: it shows the page of the shell's active item.
    /// </summary>
    public partial class ShellView
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
