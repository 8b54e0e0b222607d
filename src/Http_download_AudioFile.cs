/*
 * Types the static-file download result as a Unity AudioClip, keeping the base endpoint, GET and
 * wait settings.
 */
using UnityEngine;

public class Http_download_AudioFile : Http_downloadStaticFile<AudioClip>
{

}
