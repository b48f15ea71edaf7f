/*
 * A serializable named, coloured category with an image style, whose data is written with a
 * version number so that older data still loads. Two instances match only if they are the same
 * object.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using Pritelio.Mimelix.DataProviders;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Models
{
    [Serializable]
    public class CustomCategory : ICustomCategory
    {
        public CustomCategory(string name, Color color, CustomCategoryImageStyle imageStyle)
        {
            Name = name;
            Color = color;
            ImageStyle = imageStyle;
        }

        private const int CurrentVersion = 2;


        #region Constructors

        protected CustomCategory(SerializationInfo info, StreamingContext context)
        {
            // Data without a version key is treated as version 1.
            int version = info.GetValueOrDefault("version", 1);

            Color = info.Get<Color>("color");
            // A null stored name becomes an empty string.
            Name = info.GetString("name") ?? string.Empty;

            // Version 1 data has no ImageStyle key, so Flapjack is assumed.
            if (version == 1)
                ImageStyle = CustomCategoryImageStyle.Flapjack;
            else
                ImageStyle = info.Get<CustomCategoryImageStyle>("ImageStyle");
        }

        #endregion Constructors



        // ReSharper disable once VirtualMemberNeverOverriden.Global
        // ReSharper disable once UnusedMember.Global
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("version", CurrentVersion);
            info.AddValue("color", Color);
            info.AddValue("name", Name);
            info.AddValue("ImageStyle", ImageStyle);
        }


        #region Implementation of ICustomCategory

        public Color Color { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Every custom category shares this value, so CategoryCollection orders them by name
        /// alone.
        /// </summary>
        public int DisplayOrder { get { return 20; } }

        public CustomCategoryImageStyle ImageStyle { get; set; }

        public bool Matches(ICategory other)
        {
            // Two categories with the same name and colour still do not match unless they are the
            // same instance.
            return this == other;
        }

        #endregion

    }
}
