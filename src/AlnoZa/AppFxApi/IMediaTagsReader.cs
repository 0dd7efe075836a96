/*
 * Declares contracts for reading tags from a media file, writing tags with ConversionInfo, and
 * receiving progress detail text with a parameter. It also defines the enums for progress display
 * mode and progress colour, and simple callback delegates that take an int, a string, an Exception
 * or nothing. The tag writer has Init with an Initialized flag, setters for temp path, artwork
 * options and video converter, and then Write.
 */
using System;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
	public enum ProgressDisplayMode
	{
        None,
		ProgressSimple,
		ProgressDetailed,
        Completed
	}

	public enum ProgressColorKind
	{
		Success,
		Error,
        Current,
        Cancel
	}

	public interface IMediaTagsReader
	{
		TagsInfo Read( string fileName );
	}

	public interface IMediaTagsWriter
	{
		void Init( string pk );
		bool Initialized { get; }
		void SetTempPath( string value );
		void SetOptions( bool adjustArtwork, int size );
		void SetVideoConverter( object converter );
		void Write( string fileName, ConversionInfo info );
	}

	public interface IProgressDetailsReceiver
	{
		void UpdateProgressDetails( string progressDetails, object parameter );
	}

	public delegate void VoidIntDelegate( int value );
	public delegate void VoidDelegate();
	public delegate void VoidStringDelegate( string value );
	public delegate void VoidExceptionHandler( Exception value );
}
