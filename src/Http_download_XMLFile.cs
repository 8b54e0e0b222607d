/// <summary>
/// Types the static-file download result as a string, keeping the base endpoint, GET and wait
/// settings unchanged.
/// </summary>
public class Http_download_XMLFile : Http_downloadStaticFile<string>
{

}
