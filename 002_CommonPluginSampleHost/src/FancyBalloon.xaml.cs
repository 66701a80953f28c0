namespace Common.Plugin.SampleHost {
    using System.Windows.Controls;

    /// <summary>
    /// The balloon the tray icon shows for a plugin's message: BalloonText is its title.
    /// </summary>
    public partial class FancyBalloon : UserControl {
        
        public FancyBalloon() {
            this.InitializeComponent();
        }
        
        public string BalloonText {
            get {
                return this.title.Text;
            }
            set {
                this.title.Text = value;
            }
        }
    }
}
