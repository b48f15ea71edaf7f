using System.Windows.Forms;
using Pritelio.Mimelix.Views;
using Xunit;

namespace Tests
{
    public class ContextMenuTests
    {
        [Fact]
        public void WinFormsContextMenuOpensAtTheWholePixelOfThePoint()
        {
            using (var strip = new ContextMenuStrip())
            {
                strip.Items.Add("Tag");
                new WinFormsContextMenu(strip).Show(new System.Windows.Point(30.9, 40.2));
                Assert.True(strip.Visible);
                Assert.Equal(new System.Drawing.Point(30, 40), strip.Bounds.Location);
                strip.Close();
            }
        }
    }
}
