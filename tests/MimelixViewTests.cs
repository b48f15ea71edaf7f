using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using CALTADEX.Deprecated;
using Pritelio.Mimelix;
using Pritelio.Mimelix.DataProviders;
using Pritelio.Mimelix.Models;
using Pritelio.Mimelix.Views;
using Xunit;

namespace Tests
{
    public class MimelixViewTests : IOpenFileDialogService, IShowErrorDialog, ILookupSamples, IProvideSchedulers
    {
        class Design : ISelectableExperimentDesign
        {
            public string Name { get; set; }
            public IEnumerable<ISelectableExperimentCondition> Conditions => null;
            public bool CanBeImportedFromFile => true;
            public string TypeForUseageTracking => "test";
            public readonly Dictionary<string, List<ISampleWithMetaData>> NewConditions = new Dictionary<string, List<ISampleWithMetaData>>();
            public void CopyLayoutFrom(ISelectableExperimentDesign copyFrom) { }
            public void NewCondition(string conditionName, IEnumerable<ISampleWithMetaData> samples) => NewConditions[conditionName] = samples.ToList();
        }

        class Sample : ISampleWithMetaData { }

        readonly Sample gel1 = new Sample(), gel2 = new Sample();
        readonly List<string> errors = new List<string>();
        readonly HistoricalScheduler scheduler = new HistoricalScheduler();

        public IFileInfo SelectedFile { get; set; }
        public bool? ShowDialog() => SelectedFile != null;
        void IOpenFileDialogService.SetupFilter(string filter) { }
        void IOpenFileDialogService.SetupTitle(string title) { }
        void IShowErrorDialog.Show(string text, bool warningOnly) => errors.Add(text);
        void IShowErrorDialog.Show(ExceptionFeedbackArea area, Exception ex, string text, string heading, bool warningOnly) => errors.Add(text);
        public ISampleWithMetaData FromMetadataByName(string name) => name == "gel1" ? gel1 : name == "gel2" ? gel2 : null;
        public ISampleWithMetaData AlignedImageFromMetadataByName(string name) => FromMetadataByName(name);
        public IScheduler TaskPoolScheduler => scheduler;
        public IScheduler UiScheduler => scheduler;

        [Fact]
        public void CreateGroupFromImportedSampleListMakesOneConditionPerValue()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            var separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            File.WriteAllText(path, "File" + separator + "Dose\ngel1" + separator + "high\ngel2" + separator + "low\n");
            var design = new Design();
            var dialog = new CreateNewGroupDialogViewModel("*.csv", design, new[] { new Design { Name = "New Design" } }, this, new ImportSampleMetadataFromFile(this, this), this);
            ISelectableExperimentDesign created = null;
            dialog.ExperimentDesign.Subscribe(d => created = d);

            Assert.Equal("New Design 2", dialog.Name);
            dialog.NewGroupingSource = NewGroupingSource.ImportFile;
            Assert.False(dialog.CreateCommand.CanExecute(null));
            SelectedFile = new DiskFileInfo(path);
            dialog.BrowseForImportPathCommand.Execute(null);
            File.Delete(path);

            Assert.Equal(new[] { "Dose" }, dialog.Groupings);
            Assert.Equal("Dose", dialog.Name);
            Assert.True(dialog.CreateCommand.CanExecute(null));
            dialog.CreateCommand.Execute(null);
            Assert.Same(design, created);
            Assert.Equal("Dose", design.Name);
            Assert.Equal(new[] { gel1 }, design.NewConditions["high"]);
            Assert.Equal(new[] { gel2 }, design.NewConditions["low"]);
            Assert.Empty(errors);
        }

        [Fact]
        public void TextSearchRunsOnceTheTermRestsAndAtOnceWhenCleared()
        {
            int searches = 0;
            var search = new TextSearchViewModel(() => searches++, this, "test");
            search.SearchTerm = "a";
            search.SearchTerm = "ab";
            scheduler.AdvanceBy(TimeSpan.FromSeconds(0.4));
            Assert.Equal(0, searches);
            Assert.True(search.IsSearching);
            scheduler.AdvanceBy(TimeSpan.FromSeconds(0.2));
            Assert.Equal(1, searches);
            Assert.False(search.IsSearching);
            Assert.True(search.MatchesFilter("xAByz"));
            Assert.False(search.MatchesFilter("xyz"));
            search.SearchTerm = "";
            Assert.Equal(2, searches);
        }

        [Theory]
        [InlineData(0, 100)]
        [InlineData(-3.5, 37.5)]
        [InlineData(-40, -2)]
        [InlineData(0.013, 0.0171)]
        public void AxisTicksCoverTheDataWithMajorTicksOnTheirStep(double minimum, double maximum)
        {
            var axis = new AxisTickCalculator(minimum, maximum);
            axis.CalculateLinearAxis();
            var ticks = axis.Ticks.ToList();
            Assert.True(ticks.First().Value <= minimum && ticks.Last().Value >= maximum);
            var major = axis.TickIntervals.Major;
            Assert.Contains(ticks, t => t.Style == AxisTickStyle.Major);
            foreach (var tick in ticks.Where(t => t.Style == AxisTickStyle.Major))
                Assert.True(Math.Abs(tick.Value / major - Math.Round(tick.Value / major)) < 1e-6, tick.Value + " is not on a major step of " + major);
        }
    
        class Page : ReactiveUI.ReactiveObject, IWizardPageViewModel
        {
            bool canMove;
            public IWizardPageViewModel NextPage { get; set; }
            public bool IsLastPage => NextPage == null;
            public bool CanMoveToNextPage
            {
                get => canMove;
                set => ReactiveUI.ReactiveObjectExtensions.RaiseAndSetIfChanged(this, me => me.CanMoveToNextPage, ref canMove, value);
            }
        }

        [Fact]
        public void WizardMovesThroughItsPagesAndFinishesOnTheLast()
        {
            var last = new Page();
            var first = new Page { NextPage = last, CanMoveToNextPage = true };
            var wizard = new WizardControlViewModel { CurrentPage = first };

            Assert.False(wizard.MoveBack.CanExecute(null));
            wizard.MoveToNext.Execute(null);
            Assert.Same(last, wizard.CurrentPage);
            Assert.True(wizard.IsAtLastPage);
            Assert.True(wizard.MoveBack.CanExecute(null));
            Assert.False(wizard.Finish.CanExecute(null));
            last.CanMoveToNextPage = true;
            Assert.True(wizard.Finish.CanExecute(null));
            wizard.MoveBack.Execute(null);
            Assert.Same(first, wizard.CurrentPage);
            Assert.False(wizard.MoveBack.CanExecute(null));
        }
    }
}
