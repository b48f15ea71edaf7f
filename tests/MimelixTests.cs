using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Pritelio.Mimelix.DataProviders;
using Pritelio.Mimelix.Models;
using Xunit;

namespace Tests
{
    public class MimelixTests
    {
        static T RoundTrip<T>(T value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void CategoryCollectionKeepsTagsAndPickStateThroughSaveAndLoad()
        {
            var categories = new CategoryCollection(CustomCategoryImageStyle.Pie);
            categories.Add(new CustomCategory("beta", Color.Red, CustomCategoryImageStyle.Pie));
            categories.Add(new CustomCategory("Alpha; 2", Color.Blue, CustomCategoryImageStyle.Pie));
            categories.Add(new PickCategory(PickState.NotPick) { Locked = true });

            var loaded = RoundTrip(categories);
            loaded.OnDeserialization(null);

            Assert.Equal(CustomCategoryImageStyle.Pie, loaded.CustomCategoryImageStyle);
            Assert.Equal(new[] { "Alpha; 2", "beta" }, loaded.CustomCategories.Select(c => c.Name));
            Assert.Equal("beta; \"Alpha; 2\"", loaded.ToString());
            var pick = loaded.FindCategory<PickCategory>();
            Assert.Equal(PickState.NotPick, pick.PickState);
            Assert.True(pick.Locked);
        }

        [Fact]
        public void CategoryCollectionRefusesTagOfAnotherImageStyle()
        {
            var categories = new CategoryCollection(CustomCategoryImageStyle.Pie);
            Assert.Throws<System.InvalidOperationException>(() => categories.Add(new CustomCategory("a", Color.Red, CustomCategoryImageStyle.Flapjack)));
        }
    }
}
