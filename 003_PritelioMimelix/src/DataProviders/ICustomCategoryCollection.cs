/*
 * Defines the serializable list of user tags, with bulk add and remove, combining several tags
 * into one, merging tags from features and pairwise replacement. The payloads of the three events
 * have the same shapes as the arguments of Remove, Combine and ReplaceTags. A separate factory
 * builds one tag from a name, colour and image style.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ICustomCategoryCollection : IList<ICustomCategory>, ISerializable
    {
        CustomCategoryImageStyle ImageStyle { get; set; }

        event EventHandler<GenericEventArgs<IEnumerable<ICustomCategory>>> ItemsRemoved;
        event EventHandler<GenericEventArgs<Tuple<ICustomCategory, IEnumerable<ICustomCategory>>>> ItemsCombined;
        event EventHandler<GenericEventArgs<IEnumerable<Tuple<ICustomCategory, ICustomCategory>>>> ItemsReplaced;
        void Remove(IEnumerable<ICustomCategory> tags);
        void Add(IEnumerable<ICustomCategory> tags);
        void Combine(ICustomCategory into, IEnumerable<ICustomCategory> from);
        void Merge(IEnumerable<ITaggable> features);
        void ReplaceTags(IEnumerable<Tuple<ICustomCategory, ICustomCategory>> tagsToReplace);
    }

    public interface ICustomCategoryFactory
    {
        ICustomCategory Create(string name, Color color, CustomCategoryImageStyle imageStyle);
    }
}
