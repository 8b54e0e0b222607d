/// <summary>
/// Base for request descriptors. Subclasses override URL, isPost, needToWaitReturnData and
/// isLogAPI, whose defaults here are an empty string, false, true and false. Handlers added through
/// the Set methods are raised by DataRecieved, Progressing and HttpErrorReceived, and each of these
/// does nothing when no handler is registered.
/// </summary>
public class HttpOperate<S> {
	private onDataRecieved callBack;
	private onProgressHandle onProgHandle;
	private onHttpErrorHandle httpErrorHandle;

	public virtual string URL {
		get {
			return string.Empty;
		}
	}

	public virtual bool isPost {
		get {
			return false;
		}
	}

	public virtual bool needToWaitReturnData {
		get {
			return true;
		}
	}

    public virtual bool isLogAPI
    {
        get
        {
            return false;
        }
    }
	public BinaryData binaryData { get; set;}

	public void SetRecieveHandle( onDataRecieved callBackFuncion)
	{
		// Uses +=, so registering the same method twice makes it run twice per call.
		callBack += callBackFuncion;
	}
	public void DataRecieved(S data)
	{
		if( callBack != null)
		{
			callBack(data);
		}
	}

	public void SetProgressHandle( onProgressHandle handle)
	{
		onProgHandle += handle;
	}
	public void Progressing( float progress )
	{
		if( onProgHandle != null )
		{
			onProgHandle ( progress );
		}
	}

	public void SetHttpErrorHandle( onHttpErrorHandle handle)
	{
		httpErrorHandle += handle;
	} 
	public bool HasHttpErrorHandle()
	{
		return ( httpErrorHandle != null );
	}
	public void HttpErrorReceived( string eMsg )
	{
		if( httpErrorHandle != null )
		{
			httpErrorHandle ( eMsg );
		}
	}
	public delegate void onDataRecieved(S data);
	public delegate void onHttpErrorHandle(string eMsg);
	public delegate void onProgressHandle(float progress);
}
