using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Collector.Models.Models;
using Newtonsoft.Json;
using SeltaRio.Utility.Enums;
using Xunit;

namespace Collector.Tests
{
    public class CollectorUserFlowsTests
    {
        [Fact]
        public void ShippedCatalogue_DeserializesIntoCategoriesModel_WithIdsTheMenuCanParse()
        {
            string jsonText;
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CollectorUserFlows.json"))
            using (var reader = new StreamReader(stream))
            {
                jsonText = reader.ReadToEnd();
            }

            CategoriesModel categories = JsonConvert.DeserializeObject<CategoriesModel>(jsonText);

            Assert.NotEmpty(categories.Categories);
            foreach (var category in categories.Categories)
            {
                Assert.True(Enum.TryParse(category.CategoryId, out CollectionCategory _), category.CategoryId);
                Assert.NotEmpty(category.UserFlows);
                foreach (var userFlow in category.UserFlows)
                {
                    // As UserFlowSelectService: CollectionType falls back to UserFlowId.
                    var id = string.IsNullOrWhiteSpace(userFlow.CollectionType) ? userFlow.UserFlowId : userFlow.CollectionType;
                    Assert.True(Enum.TryParse(id, out CollectionType type) && Enum.IsDefined(type), id);
                    Assert.False(string.IsNullOrEmpty(userFlow.DisplayName));
                }
            }
            var ids = categories.Categories.SelectMany(c => c.UserFlows).Select(f => f.UserFlowId).ToList();
            Assert.Equal(ids.Count, ids.Distinct().Count());
            Assert.Equal(Enum.GetNames(typeof(CollectionCategory)).Where(n => n != "None"),
                categories.Categories.Select(c => c.CategoryId));
        }
    }
}
