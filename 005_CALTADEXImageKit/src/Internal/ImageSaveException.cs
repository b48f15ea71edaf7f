/*
 * Defines the exception raised when an image cannot be saved, for example when FujiWriter finds no
 * Fuji header tag; it adds nothing beyond the standard exception constructors.
 */
using System;

namespace CALTADEX.ImageKit.Internal
{
	[Serializable]
	public class ImageSaveException : ImageException
	{
		public ImageSaveException()
		{
			
		}
		public ImageSaveException(string message) : base(message)
		{
			
		}
		public ImageSaveException(string message, Exception inner) : base(message, inner)
		{
		}
		protected ImageSaveException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{ }
	}
}
