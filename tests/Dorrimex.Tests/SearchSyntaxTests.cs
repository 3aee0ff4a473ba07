/*
 * Checks that the search parser pulls out only registered commands, matching their names without
 * regard to case, and leaves the rest of the input as the search text.
 */
using Dorrimex.Core;
using Xunit;

namespace Dorrimex.Tests
{
    public class SearchSyntaxTests
    {
        [Fact]
        public void OnlyKnownCommandsLeaveTheTextWithTheSpaceBeforeThem()
        {
            var syntax = new SearchSyntax(new SearchSyntaxCommand[] { new ScSyntaxCommand() });

            // The word before the command starts at index 0.
            syntax.Parse("a sc:Exception");
            Assert.Equal("Exception", Assert.Single(syntax.Commands).Value);
            Assert.Equal("a", syntax.OutputString);

            // zz is not registered, so nothing is pulled out and the whole input stays as text.
            syntax.Parse("zz:1 name");
            Assert.Empty(syntax.Commands);
            Assert.Equal("zz:1 name", syntax.OutputString);

            Assert.True(syntax.IsValidCommand("SC:x"));
            Assert.False(syntax.IsValidCommand("xx:x"));
        }
    }
}
