using UnityEngine;

public class FacebookWebInterface : MonoBehaviour
{
	// Publica en el muro!
	public string postUrl = "fbpublishasuser.php";

	// Intenta subir el mensaje por la web
	public void PostToUserWall(string _message)
	{
		// Escaping keeps spaces, ampersands and quotes in the message from breaking the query
		// string.
		string s = WWW.EscapeURL(_message);
		
		string url = Constants.FWIBaseURL + "/" + postUrl + "?m=" + s;

		// Opens the posting page in a new browser window from the hosting web page.
		Application.ExternalEval("window.open('"+url+"','White Publish Status')");
	}
}
