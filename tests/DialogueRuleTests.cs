using SYVILIO.Exploration.Dialogue;
using Xunit;

namespace Tests
{
    public class DialogueRuleTests
    {
        [Fact]
        public void TokenParserSplitsATagIntoTrimmedNameAndValue()
        {
            var parser = new TokenParser("scene: TownMap : extra");
            Assert.Equal("scene", parser.NextToken(':').ToString());
            Assert.True(parser.HasNextToken());
            Assert.Equal("TownMap : extra", parser.UntilEnd().ToString());
            Assert.False(parser.HasNextToken());

            var single = new TokenParser("bg");
            Assert.Equal("bg", single.NextToken(':').ToString());
            Assert.False(single.HasNextToken());
        }
    }
}
