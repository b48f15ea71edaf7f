/*
 * Keeps an ordered list of image transforms plus at most one crop held apart. Enumeration and both
 * Apply overloads run the ordinary transforms in insertion order and the crop last. Add, AddRange
 * and a Crop assignment that changes the value raise Changed. Both parts are serialized under
 * fixed keys.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALTADEX.ImageKit.Internal
{
    [Serializable]
    public class TransformList : IEnumerable<IImageTransform>, ISerializable
    {
        private readonly List<IImageTransform> transforms = new List<IImageTransform>();
        private CropImageTransform crop;

        public event EventHandler Changed;

        public TransformList()
        {
        }

        /// <summary>
        /// Restores both parts from the keys that GetObjectData writes, so the names "crop" and
        /// "transforms" must stay in step.
        /// </summary>
        protected TransformList(SerializationInfo info, StreamingContext context)
        {
            crop = (CropImageTransform) info.GetValue("crop", typeof (CropImageTransform));
            transforms = (List<IImageTransform>) info.GetValue("transforms", typeof (List<IImageTransform>));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("crop", crop);
            info.AddValue("transforms", transforms);
        }

        public void AddRange(IEnumerable<IImageTransform> range)
        {
            foreach (var transform in range)
            {
                AddItem(transform);
            }
            // Changed fires once after the whole range, even when the range is empty.
            OnChanged();
        }

        public void Add(IImageTransform transform)
        {
            if (transform == null)
            {
                throw new ArgumentNullException("transform");
            }
            AddItem(transform);
            OnChanged();
        }

        private void AddItem(IImageTransform transform)
        {
            // A crop never enters the list; it replaces any earlier crop, so adding two crops
            // keeps only the second.
            var cropTransform = transform as CropImageTransform;
            if (cropTransform != null)
            {
                crop = cropTransform;
                return;
            }
            transforms.Add(transform);
        }

        public IEnumerable<IImageTransform> WithoutCrop
        {
            get { return transforms; }
        }

        public CropImageTransform Crop
        {
            get { return crop; }
            set
            {
                // Assigning the current value again raises no Changed event.
                if (crop != value)
                {
                    crop = value;
                    OnChanged();
                }
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        public IEnumerator<IImageTransform> GetEnumerator()
        {
            foreach (var transform in transforms)
            {
                yield return transform;
            }
            if (crop != null)
            {
                yield return crop;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Each transform receives the previous transform's result, in the order GetEnumerator
        /// yields, so the crop is applied last.
        /// </summary>
        public System.Drawing.Size Apply(System.Drawing.Size size)
        {
            foreach (var transform in this)
            {
                size = transform.Transform(size);
            }
            return size;
        }

        /// <summary>
        /// Each step builds a new image from the previous one; with no transforms the input image
        /// itself is returned.
        /// </summary>
        public ImageMemory Apply(ImageMemory image)
        {
            foreach (var transform in this)
            {
                image = transform.CreateTransformed(image);
            }
            return image;
        }
    }
}
