/*
 * Tests the condition classes and FileTypeManager on literal inputs. They cover string conditions
 * in four match modes, a two-condition integer group in each combining mode and a flags condition.
 * They also check that exclusion and file type changes pass through FileTypeManager's settings
 * strings into a second manager.
 */
using System.IO;
using Dorrimex.Core.FileTypes;
using Dorrimex.Framework.Conditions;
using Xunit;

namespace Dorrimex.Tests
{
    public class ConditionsTests
    {
        [Fact]
        public void StringConditionsMatchByTheirType()
        {
            // Wildcard, Regex, Contains and Equals all ignore case here: lowercase winsxs, log and
            // ini, and uppercase CACHE, match text in the other case.
            Assert.True(new StringCondition(StringConditionType.Wildcard, @"*\winsxs*").Check((object)@"C:\Windows\WinSxS\x86"));
            Assert.False(new StringCondition(StringConditionType.Wildcard, "*.tmp").Check((object)"a.txt"));
            Assert.True(new StringCondition(StringConditionType.Regex, @"^\d+\.log$").Check((object)"2020.LOG"));
            Assert.True(new StringCondition(StringConditionType.Contains, "CACHE").Check((object)"webcache.db"));
            Assert.True(new StringCondition(StringConditionType.Equals, "Desktop.ini").Check((object)"desktop.INI"));
        }

        [Fact]
        public void GroupsCombineTheirConditions()
        {
            var conditions = new Condition<long>[]
            {
                new IntegerCondition(NumberOperationEnum.GreaterThan, 10),
                new IntegerCondition(NumberOperationEnum.LessThanOrEqual, 100)
            };

            // The group holds x > 10 and x <= 100. 50 meets both and 500 only the first, so the
            // default mode, which needs all, gives true then false, and OnlyOne gives the reverse.
            Assert.True(new ConditionGroup<long>(conditions).Check(50));
            Assert.False(new ConditionGroup<long>(conditions).Check(500));
            Assert.True(new ConditionGroup<long>(conditions, CheckEnum.OnlyOne).Check(500));
            Assert.False(new ConditionGroup<long>(conditions, CheckEnum.OnlyOne).Check(50));
            // -1 meets x <= 100, so NoneSatisfy fails; 5 meets it too, which is enough for
            // AtLeastOne.
            Assert.False(new ConditionGroup<long>(conditions, CheckEnum.NoneSatisfy).Check(-1));
            Assert.True(new ConditionGroup<long>(conditions, CheckEnum.AtLeastOne).Check(5));
            // An empty group passes any value, and its text names the default mode, All.
            Assert.True(new ConditionGroup<long>().Check(5));
            Assert.Equal("All: ", new ConditionGroup<long>().ToString());
        }

        [Fact]
        public void FlagsConditionNeedsItsFlag()
        {
            var hidden = new FlagsCondition(FileAttributes.Hidden);

            Assert.True(hidden.Check((object)(FileAttributes.Hidden | FileAttributes.Archive)));
            Assert.False(hidden.Check((object)FileAttributes.ReadOnly));
            Assert.Equal(new FlagsCondition(FileAttributes.Hidden), hidden);
            Assert.False(((ICondition)hidden).Equals(new StringCondition(StringConditionType.Equals, "Hidden")));
        }

        [Fact]
        public void ExclusionsKeepOnlyTheUsersChanges()
        {
            // A leading minus removes an entry, as for desktop.ini and the winsxs folder pattern;
            // the settings string keeps just the user's entries, minus signs included.
            var manager = new FileTypeManager(null, null, "notes.tmp,-desktop.ini", "-*\\winsxs*");

            Assert.Contains("notes.tmp", manager.ExcludedFiles);
            Assert.DoesNotContain("desktop.ini", manager.ExcludedFiles);
            Assert.True(manager.GetAllExcludedFiles().Check("notes.tmp"));
            Assert.False(manager.GetAllExcludedFolders().Check(@"C:\Windows\WinSxS"));
            Assert.Equal("notes.tmp,-desktop.ini", manager.GetExcludedFilesSettingsString());

            manager.ResetExclusionsToDefaults();

            Assert.Equal(string.Empty, manager.GetExcludedFilesSettingsString());
        }

        [Fact]
        public void FileTypeChangesRoundTripThroughTheSettingsStrings()
        {
            var manager = new FileTypeManager();
            var images = Assert.Single(manager.Categories, c => c is ImageFileTypeCategory);
            images.AddExtensions(new[] { ".xyz" });
            images.IsEnabled = false;

            // Reloading from the two settings strings keeps the image category off, so its added
            // .xyz is not included, while .mp3 still is.
            var reloaded = new FileTypeManager(manager.GetCategoryStatesSettingsString(), manager.GetUserFileTypesSettingsString(), null, null);

            Assert.False(Assert.Single(reloaded.Categories, c => c is ImageFileTypeCategory).IsEnabled);
            Assert.DoesNotContain(".xyz", reloaded.GetAllIncludedExtensions());
            Assert.Contains(".mp3", reloaded.GetAllIncludedExtensions());
        }
    }
}
