/*
 * Binds an import-as-tag dialog: the user input, a choice between creating a new tag with a name
 * and colour or using an existing tag, prompts and instructional texts, commands, a readiness flag
 * and a tagged count. Changes reach bindings through INotifyPropertyChanged, and the dialog's
 * owner window is settable.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public interface IImportAsTagViewModel : INotifyPropertyChanged
    {
        string InstructionalText { get; }
        string UserInput { get; }
        string SelectTagInstructionalText { get; }
        string NewTagName { get; }
        bool IsUsingExistingTag { get; }
        bool IsCreatingNewTag { get; }
        bool HasExistingTags { get; }
        bool IsReadyToImport { get; }
        long TaggedCount { get; }
        IFriendlyNames FriendlyNames { get; }
        ICommand FurtherInstructionalTextCommand { get; }
        ICommand UserInputCommand { get; }
        ICommand SelectNewTagColor { get; }
        Brush NewTagColorBrush { get; }
        /// <summary>
        /// Existing tags appear as ExistingTagItemViewModel entries; HasExistingTags and
        /// SelectedExistingTagItem describe that list.
        /// </summary>
        IEnumerable<ExistingTagItemViewModel> ExistingTags { get;}
        ExistingTagItemViewModel SelectedExistingTagItem { get; }
        Window Owner { get; set; }
        string FurtherInstructionalTextPrompt { get; }
        string UserInputPrompt { get; }
        string NoFeaturesTaggedSuggestionText { get; }
        bool OkToAssignTag();
        ICustomCategory ImportAsTag();
    }
}
