/*
 * Holds the last error text that the request classes share, and builds UnityWebRequests from a
 * RequestModel. A model collects a URL, credentials, headers, form parameters or a raw body, and a
 * method. Its Send turns these into a started request, which callers then poll.
 */
using System;
using System.Collections.Generic;
using UnityEditor;

using UnityEngine;
using UnityEngine.Networking;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGHttpRequestA
	{
		/// <summary>
		/// BGHttpRequest sets this to null on status 200 and to the response body for any other
		/// code.
		/// </summary>
		protected string error;

		public string Error
		{
			get { return error; }
		}

		public class RequestModel
		{
			public string Url;
			public string User;
			public string Password;
			private Dictionary<string, string> header2Value;
			private Dictionary<string, string> key2Value;
			public string body=null;
			public RequestModelMethod method = RequestModelMethod.Post;

			public RequestModel(string url)
			{
				this.Url = url;
			}

			public string Body
			{
				set { body = value; }
			}

			public void AddHeader(string key, string value)
			{
				header2Value = header2Value ?? new Dictionary<string, string>();
				header2Value[key] = value;
			}

			public void AddParameter(string key, string value)
			{
				key2Value = key2Value ?? new Dictionary<string, string>();
				key2Value[key] = value;
			}

			public UnityWebRequest Send()
			{
				// A Basic auth header is added only when both User and Password are non-empty. For
				// User "u" and Password "p" the header value is "Basic dTpw".
				if (!string.IsNullOrEmpty(User) && !string.IsNullOrEmpty(Password))
				{
					AddHeader("AUTHORIZATION", "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes (User + ":" + Password)));
				}
				
				UnityWebRequest request;
				// With no body, the request is either a form POST of the added parameters or a
				// plain GET. With a body, the text is uploaded as UTF-8 using the chosen method.
				if(string.IsNullOrEmpty(body))
					request = method == RequestModelMethod.Post ? UnityWebRequest.Post(Url, key2Value) : UnityWebRequest.Get(Url);
				else
				{
					request = new UnityWebRequest(Url)
					{
						uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(body)),
						downloadHandler = new DownloadHandlerBuffer(),
						method = method == RequestModelMethod.Post ? "POST" : "GET"
					};
				}

				if (header2Value != null && header2Value.Count > 0)
				{
					foreach (var pair in header2Value)
					{
						request.SetRequestHeader(pair.Key, pair.Value);
					}
				}

				request.Send();
				return request;
			}

			public enum RequestModelMethod
			{
				Post,
				Get
			}
		}
	}
}
