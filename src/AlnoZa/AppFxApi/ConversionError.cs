/*
 * Lists the possible outcomes of a media conversion; Success is implicitly 0, so
 * default(ConversionError) reads as Success.
 */
using AlnoZa.VideoFileToIPOD_EXTERN;
namespace AlnoZa.AppFxApi
{
	public enum ConversionError
	{
		Success							,
		Unknown							,
		UnsupportedCodec				,
		CodecIsMissing					,
		DecodingError					,
		EncodingError					,
		InvalidVideoParameters			,
		InvalidAudioParameters			,
		UnsupportedVideoParameters		,
		UnsupportedAudioParameters		
	}
}
