/*
 * Defines a WPF user control whose constructor only calls InitializeComponent to build its
 * content.
 */
namespace IcarosConfig.CustomControls {
    
    
    /// <summary>
    /// IcarosLogo
    /// </summary>
    public partial class IcarosLogo : System.Windows.Controls.UserControl {
        
        public IcarosLogo() {
            InitializeComponent();
        }
    }
}
