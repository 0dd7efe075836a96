/*
 * Declares queries for a media file's video track id and its audio tracks.
 */
using AlnoZa;
using AlnoZa.Languages;

namespace AlnoZa.AppFxApi
{
	public interface IMediaHelper
	{
		int GetVideoTrackId( string fileName );
		object GetAudioTracks( string fileName );
	}
}
