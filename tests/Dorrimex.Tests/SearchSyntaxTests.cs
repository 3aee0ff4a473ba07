using Dorrimex.Core;
using Xunit;

namespace Dorrimex.Tests
{
    public class SearchSyntaxTests
    {
        [Fact]
        public void CommandIsTakenOutOfTheSearchText()
        {
            var syntax = new SearchSyntax(new SearchSyntaxCommand[] { new ScSyntaxCommand() });

            syntax.Parse("report sc:AccessDenied");

            var command = Assert.Single(syntax.Commands);
            Assert.Equal("AccessDenied", command.Value);
            Assert.Equal("report", syntax.OutputString);
            Assert.True(syntax.IsValidCommand("SC:x"));
            Assert.False(syntax.IsValidCommand("xx:x"));
        }

        [Fact]
        public void CommandAfterAOneLetterWordLeavesNoSpace()
        {
            var syntax = new SearchSyntax(new SearchSyntaxCommand[] { new ScSyntaxCommand() });

            syntax.Parse("a sc:Exception");

            Assert.Equal("a", syntax.OutputString);
        }

        [Fact]
        public void UnknownCommandStaysInTheText()
        {
            var syntax = new SearchSyntax(new SearchSyntaxCommand[] { new ScSyntaxCommand() });

            syntax.Parse("zz:1 name");

            Assert.Empty(syntax.Commands);
            Assert.Equal("zz:1 name", syntax.OutputString);
        }
    }
}
