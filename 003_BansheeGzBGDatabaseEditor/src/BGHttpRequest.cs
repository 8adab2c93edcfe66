/*
 * Runs one HTTP request at a time in the editor and passes its response body to a callback. Send
 * starts the request and registers WaitForEnd on EditorApplication.update, which polls on each
 * editor tick until the request is done.
 */
using System;

using UnityEditor;

using UnityEngine;
using UnityEngine.Networking;


namespace BansheeGz.BGDatabase.Editor
{
	public class BGHttpRequest  : BGHttpRequestA
	{
		private UnityWebRequest request;
		private Action<string, bool> onCompleted;
		protected void Send(RequestModel req, Action<string, bool> onCompleted)
		{
			// While a request is pending, later calls do nothing and their callbacks never run.
			if (request != null) return;

			this.onCompleted = onCompleted;

			request = req.Send();
			EditorApplication.update += WaitForEnd;
		}
		private void WaitForEnd()
		{
			if (!request.isDone) return;

			EditorApplication.update -= WaitForEnd;
			try
			{
				// Only status 200 counts as success. Any other code keeps the response body as
				// Error and passes true as the callback's error flag.
				error = request.responseCode == 200 ? null : request.downloadHandler.text;
				onCompleted(request.downloadHandler.text, error != null);
			}
			catch (Exception)
			{
			}
			request = null;

			if (BGRepoWindow.Active) BGRepoWindow.Instance.Repaint();
		}

	}
}
