/*
 * Tests EnumMapper: Value and Text come from the EnumMapper attribute, the index is the member's
 * numeric value, and lookups work in both directions. It also covers the Try and Safe forms and a
 * System.Text.Json converter that writes the mapped value.
 */
using System;
using System.Text.Json;
using IxveNor.EnumMapping;
using IxveNor.EnumMapping.Serialization;
using Xunit;

namespace IxveNor.Tests.EnumMapping
{
    public enum Land
    {
        /// <summary>
        /// The values 0, 2 and 5 leave gaps, so the index of Oesterreich is 2, not its position 1.
        /// </summary>
        [EnumMapper(Value = "CH", Text = "Schweiz")] Schweiz = 0,
        [EnumMapper(Value = "AT", Text = "Österreich")] Oesterreich = 2,
        /// <summary>
        /// Without an attribute this member is the unmapped case; its text falls back to the member
        /// name.
        /// </summary>
        Ohne = 5
    }

    public class LandHolder
    {
        public Land Land { get; set; }
    }

    public class EnumMapperTests
    {
        [Fact]
        public void MapsValueTextAndIndexBothWays()
        {
            Assert.Equal("AT", EnumMapper.GetValueByEnumItem(Land.Oesterreich));
            Assert.Equal("Schweiz", EnumMapper.GetText(Land.Schweiz));
            Assert.Equal("Ohne", EnumMapper.GetText(Land.Ohne));
            Assert.Equal(2, EnumMapper.GetIndexByEnumItem(Land.Oesterreich));
            Assert.Equal(Land.Oesterreich, EnumMapper.GetEnumItemByValue(typeof(Land), "AT"));
            // A nullable enum type is accepted as well.
            Assert.Equal(Land.Oesterreich, EnumMapper.GetEnumItemByIndex(typeof(Land?), 2));
        }

        [Fact]
        public void TryAndSafeFormsFailWithoutThrowing()
        {
            Assert.False(EnumMapper.TryGetValueByEnumItem(Land.Ohne, out var value));
            Assert.Null(value);
            // The Safe form gives null for an unmapped member but throws InvalidCastException for
            // an int that is not an enum value.
            Assert.Null(EnumMapper.GetValueByEnumItemSafe(Land.Ohne));
            Assert.False(EnumMapper.TryGetEnumItemByValue(typeof(Land), "XX", out _));
            // 9 is not a defined member, so the index lookup fails.
            Assert.False(EnumMapper.TryGetIndexByEnumItem((Land)9, out _));
            Assert.Throws<InvalidCastException>(() => EnumMapper.GetValueByEnumItem(Land.Ohne));
            Assert.Throws<InvalidCastException>(() => EnumMapper.GetValueByEnumItemSafe(42));
        }

        [Fact]
        public void NullValueMatchesNoUnmappedItem()
        {
            // A null value matches no member, not even the one without a mapped value.
            Assert.False(EnumMapper.TryGetEnumItemByValue(typeof(Land), null, out var enumItem));
            Assert.Null(enumItem);
            // A null value returns the given default.
            Assert.Equal(Land.Schweiz, ((object)null).ToEnumFromValue<Land>(Land.Schweiz));
        }

        [Fact]
        public void JsonConverterFactoryWritesAndReadsMappedValue()
        {
            var options = new JsonSerializerOptions();
            options.Converters.Add(new EnumMapperJsonConverterFactory());

            var json = JsonSerializer.Serialize(new LandHolder { Land = Land.Oesterreich }, options);

            // The property is written as the mapped value "AT", not as a name or number, and read
            // back from it.
            Assert.Equal("{\"Land\":\"AT\"}", json);
            Assert.Equal(Land.Oesterreich, JsonSerializer.Deserialize<LandHolder>(json, options).Land);
        }
    }
}
