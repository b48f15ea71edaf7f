/*
 * Keeps the stacked gripper elements positioned like a chosen GridSplitter: assigning Splitter
 * fires a change callback that copies the splitter's vertical and horizontal alignment and its
 * margin onto gripperStack. Orientation is held alongside with a Vertical default, but no code
 * here reads it.
 */
namespace Pritelio.Mimelix.Views {
    
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;
    
    public partial class GridSplitterGripper : UserControl {
        
        /// <summary>
        /// The change callback runs only when the effective value changes, so setting the same
        /// splitter again does not copy anything.
        /// </summary>
        public static readonly DependencyProperty SplitterProperty = DependencyProperty.Register("Splitter", typeof(GridSplitter), typeof(GridSplitterGripper), new PropertyMetadata(null, SplitterChanged));
        /// <summary>
        /// Changing this property triggers nothing in this class.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(GridSplitterGripper), new UIPropertyMetadata(Orientation.Vertical));

        #region Constructor

        public GridSplitterGripper() {
            // Creates gripperStack, which the instance SplitterChanged writes to.
            this.InitializeComponent();
        } // GridSplitterGripper

        #endregion // Constructor

        #region Properties

        public GridSplitter Splitter {
            get {
                return (GridSplitter)this.GetValue(SplitterProperty);
            }
            set {
                this.SetValue(SplitterProperty, value);
            }
        } // Splitter

        public Orientation Orientation {
            get {
                return (Orientation)this.GetValue(OrientationProperty);
            }
            set {
                this.SetValue(OrientationProperty, value);
            }
        } // Orientation

        #endregion // Properties

        #region Fields
        #endregion // Fields


        /// <summary>
        /// WPF calls this only for GridSplitterGripper instances, so the cast of d holds.
        /// </summary>
        private static void SplitterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((GridSplitterGripper)d).SplitterChanged((GridSplitter)e.NewValue);
        } // SplitterChanged


        private void SplitterChanged(GridSplitter gridSplitter) {
            // On null the last copied alignment and margin stay in place.
            if (gridSplitter != null) {
                // The values are copied once, so later edits to the splitter's layout are not
                // followed.
                gripperStack.VerticalAlignment = gridSplitter.VerticalAlignment;
                gripperStack.HorizontalAlignment = gridSplitter.HorizontalAlignment;
                gripperStack.Margin = gridSplitter.Margin;
            } // if
        } // SplitterChanged
    } // class GridSplitterGripper
} // namespace
