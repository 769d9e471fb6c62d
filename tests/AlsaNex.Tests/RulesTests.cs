/*
 * Calls the common helpers directly, with no screen: unit formatting and conversion, wind sectors,
 * tournament type rules, the multiple species check, input validation and translations. The
 * constructor starts the fixture's app before each test. Settings.Default.UseImperialUnits is
 * shared state that the unit helpers read, so each unit test sets it first, and the imperial test
 * sets it back to false at its end.
 */
using AlsaNex.Common;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Common.Language;
using AlsaNex.Model.Contract;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>
    /// The rules the jobs rest on that need no screen: units, tournament types, species, input checks, texts.
    /// </summary>
    [Collection("App")]
    public class RulesTests
    {
        public RulesTests(AppFixture app) => app.Start();

        [Fact]
        public void MetricUnitsShowStoredValues()
        {
            Settings.Default.UseImperialUnits = false;
            Assert.Equal("1000 g", ((int?)1000).WeightToLocal());
            Assert.Equal("50 cm", ((int?)50).LengthToLocal());
            // Metric values are cut, not rounded: 20.9 shows as 20 and 5.7 as 5. The wind text
            // sits between the speed and the unit.
            Assert.Equal("20 c", ((decimal?)20.9m).TemperatureToLocal());
            Assert.Equal("5 North-east m/s", ((decimal?)5.7m).WindToLocal("North-east"));
            Assert.Equal("1013 hPa", ((decimal?)1013.4m).BarometerToLocal());
            // With metric units ToGram returns its input unchanged.
            Assert.Equal(283, ((int?)283).ToGram());
            Assert.Equal("12 g", "12".WithWeightUnit());
            // A missing weight gives an empty string, but a missing temperature gives a dash.
            Assert.Equal(string.Empty, ((int?)null).WeightToLocal());
            Assert.Equal("-", ((decimal?)null).TemperatureToLocal());
        }

        [Fact]
        public void ImperialUnitsConvertBothWays()
        {
            Settings.Default.UseImperialUnits = true;
            // 1000 g is 35 oz, as checked below, which is 2 lb 3 oz; 907 g is 32 oz, exactly 2 lb.
            Assert.Equal("2 lb 3 oz", ((int?)1000).WeightToLocal());
            Assert.Equal("2 lb 0 oz", ((int?)907).WeightToLocal());
            Assert.Equal("20 inch", ((int?)50).LengthToLocal());
            // 20 c times 9/5 plus 32 is 68 f, and 5 m/s is about 11.2 mph, shown as 11.
            Assert.Equal("68 f", ((decimal?)20m).TemperatureToLocal());
            Assert.Equal("11 W mph", ((decimal?)5m).WindToLocal("W"));
            // In imperial mode ToGram reads its input as ounces: 10 oz is about 283.5 g, returned
            // as 283. Likewise 12 inch is 30.48 cm, returned as 30.
            Assert.Equal(283, ((int?)10).ToGram());
            Assert.Equal(30, ((int?)12).ToCentimeters());
            Assert.Equal(35, ((int?)1000).ToOunce());
            Assert.Equal("12 oz", "12".WithWeightUnit());
            // 2 lb 4 oz is 36 oz, about 1020.6 g, returned as the string 1020. Zero grams gives
            // two empty strings rather than 0 lb 0 oz.
            Assert.Equal("1020", UnitExtensions.LbAndOzToGram("2", "4"));
            Assert.Equal(System.Tuple.Create("2", "0"), ((int?)907).GramToLbsAndOz());
            Assert.Equal(System.Tuple.Create("", ""), ((int?)0).GramToLbsAndOz());
            Settings.Default.UseImperialUnits = false;
        }

        [Fact]
        public void WindDirectionTextComesFromItsSector()
        {
            // Both 30 and 50 degrees fall in the north-east sector, and 340 already counts as
            // north.
            Assert.Equal("East", ((decimal?)100m).WindDegreesToText());
            Assert.Equal("North-east", ((decimal?)30m).WindDegreesToText());
            Assert.Equal("North-east", ((decimal?)50m).WindDegreesToText());
            Assert.Equal("North", ((decimal?)340m).WindDegreesToText());
            Assert.Equal("", ((decimal?)null).WindDegreesToText());
        }

        [Fact]
        public void TournamentTypesTellMeasureAndCount()
        {
            // A Total type yields the number in its name as the fish count, while MaxCount reports
            // 3. A length type does not require weight, and MaxCount requires neither measure.
            Assert.True(TournamentType.TotalWeightTop2.IsAggregatedTournament());
            Assert.False(TournamentType.MaxWeight.IsAggregatedTournament());
            Assert.Equal(2, TournamentType.TotalLengthTop2.FishCount());
            Assert.Equal(8, TournamentType.TotalWeightTop8.FishCount());
            Assert.Equal(3, TournamentType.MaxCount.FishCount());
            Assert.True(TournamentType.TotalLengthTop6.IsRequireLength());
            Assert.False(TournamentType.TotalLengthTop6.IsRequireWeight());
            Assert.True(TournamentType.MaxWeight.IsRequireWeight());
            Assert.False(TournamentType.MaxCount.IsRequireWeight() || TournamentType.MaxCount.IsRequireLength());
        }

        [Fact]
        public void MultipleSpeciesIsKnownByItsId()
        {
            // The check goes by id alone: id 999 counts whatever its name, while a fish named
            // Multiple Species with id 3 does not.
            var multiple = FishTypeHelper.CreateMultipleSpeciesFishtype();
            Assert.True(multiple.IsMultipleSpeciesFishType());
            Assert.True(new FishType { Id = 999, Name = "x" }.IsMultipleSpeciesFishType());
            Assert.False(new FishType { Id = 3, Name = "Multiple Species" }.IsMultipleSpeciesFishType());
        }

        [Fact]
        public void EmailAndPasswordChecks()
        {
            Assert.True(ValidationHelper.IsValidEmail("Anna.Berg@lake.example"));
            Assert.False(ValidationHelper.IsValidEmail("anna@"));
            Assert.False(ValidationHelper.IsValidEmail("anna lake@example.com"));
            Assert.False(ValidationHelper.IsValidEmail(null));
            // Eight characters is the shortest accepted password.
            Assert.True(ValidationHelper.IsValidPassword("12345678"));
            Assert.False(ValidationHelper.IsValidPassword("1234567"));
            Assert.False(ValidationHelper.IsValidPassword(""));
        }

        [Fact]
        public void TextsComeFromTheResourcesElseTheFallback()
        {
            // A known key yields its resource text, an unknown one comes back as the key itself,
            // and no key gives an empty string. GetTranslation, by contrast, returns null for an
            // unknown key. A species id without a translation keeps its own name.
            Assert.Equal("Forgot password?", new TranslateExtension { Text = "ForgotPassword" }.ProvideValue(null));
            Assert.Equal("NoSuchKey", new TranslateExtension { Text = "NoSuchKey" }.ProvideValue(null));
            Assert.Equal("", new TranslateExtension().ProvideValue(null));
            Assert.Equal("Log out", PlatformCulture.GetTranslation("LogoutHeadline"));
            Assert.Null(PlatformCulture.GetTranslation("NoSuchKey"));
            Assert.Equal("Zander", new FishType { Id = 4242, Name = "Zander" }.ToLocalFishname());
        }
    }
}
