/*
 * Sends a batch of HTTP requests, at most eight running at once, and calls one callback when all
 * of them have finished. Send queues the parameter objects by Id and registers WaitForEnd on the
 * editor update loop. On each tick, WaitForEnd copies finished responses back into their parameter
 * objects and starts queued ones while fewer than eight are running. Once nothing is queued or
 * running, it unregisters itself and fires the callback. Callers read ResponseCode and Response
 * from the same objects they passed in.
 */
using System;
using System.Collections.Generic;
using UnityEditor;

using UnityEngine;
using UnityEngine.Networking;
using Debug = System.Diagnostics.Debug;

namespace BansheeGz.BGDatabase.Editor
{
  public class BGHttpRequests : BGHttpRequestA
  {

    /// <summary>
    /// Id keys the request within the batch. ResponseCode and Response are filled in when that
    /// request completes.
    /// </summary>
    public abstract class RequestParamsA
    {
      public BGId Id;

      public long ResponseCode;
      public string Response;
    }

    public class RequestParamsForm : RequestParamsA
    {
      public Dictionary<string, string> Name2Parameter;
    }

    public class RequestParamsBody : RequestParamsA
    {
      public string Body;
    }


    private const int NumberOfRequests = 8;

    /// <summary>
    /// Requests that have started but whose responses have not yet been collected, keyed by
    /// parameter Id.
    /// </summary>
    private readonly Dictionary<BGId, UnityWebRequest> id2Request = new Dictionary<BGId, UnityWebRequest>(NumberOfRequests);
    private readonly Dictionary<BGId, RequestParamsA> id2Parameter = new Dictionary<BGId, RequestParamsA>();
    /// <summary>
    /// Parameters whose requests are running. This map has the same keys as id2Request until each
    /// response is copied back.
    /// </summary>
    private readonly Dictionary<BGId, RequestParamsA> id2ParameterInProgress = new Dictionary<BGId, RequestParamsA>();
    private string url;
    private string user;
    private string password;
    private Action onComplete;

    /// <summary>
    /// Lets subclasses add headers to each model just before it is sent.
    /// </summary>
    public Action<BGHttpRequestA.RequestModel> RequestModelPostProcess;

    private bool inProgress;

    public bool InProgress
    {
      get { return inProgress; }
    }

    public void Send(string url, string user, string password, List<RequestParamsA> parameters, Action onComplete)
    {
      // An empty batch, or a batch sent while another is running, returns at once and onComplete
      // is not called.
      if (parameters == null || parameters.Count == 0) return;

      if (inProgress) return;
      
      inProgress = true;
      this.url = url;
      this.user = user;
      this.password = password;
      this.onComplete = onComplete;
      id2Parameter.Clear();
      id2Request.Clear();
      id2ParameterInProgress.Clear();
      
      foreach (var param in parameters)
      {
        // A repeated Id keeps only its last parameter object. An earlier object with the same Id
        // is never sent and keeps ResponseCode 0.
        id2Parameter[param.Id] = param;
      }
      EditorApplication.update += WaitForEnd;
      
      // This first call starts up to eight requests at once rather than waiting for the next
      // editor tick.
      WaitForEnd();

    }
    public void Send(string url, List<RequestParamsA> parameters, Action onComplete)
    {
      Send(url, null, null, parameters, onComplete);
    }

    private void WaitForEnd()
    {
      //в первую очередь проверяем, не завершились ли запросы в обработке-- если да- вычленяем эти запросы из id2Request и заполняем response для них
      if (id2Request.Count > 0)
      {
        List<BGId> toRemove = null;
        foreach (var pair in id2Request)
        {
          if(!pair.Value.isDone) continue;

          toRemove = toRemove ?? new List<BGId>();
          toRemove.Add(pair.Key);

          var param = id2ParameterInProgress[pair.Key];
          param.ResponseCode = pair.Value.responseCode;
          param.Response = pair.Value.downloadHandler.text;
          id2ParameterInProgress.Remove(pair.Key);
        }

        if (toRemove != null)
        {
          foreach (var id in toRemove)
          {
            id2Request.Remove(id);
          }
        }

      }

      // далее запускаем запросы не в обработке, если они есть, пока запросов в обработке меньше NumberOfRequests
      if (id2Parameter.Count> 0 && id2Request.Count < NumberOfRequests )
      {
        // Each entry moves to in-progress before its request starts. Removal from id2Parameter
        // waits until after the loop, because a dictionary cannot change while it is being
        // enumerated.
        List<BGId> toRemove = new List<BGId>();
        foreach (var pair in id2Parameter)
        {
          var param = pair.Value;
          id2ParameterInProgress[pair.Key] = param;

          toRemove.Add(pair.Key);
     
          var request = new RequestModel(url) {User = user, Password = password};
          // A form parameter with at least one entry becomes form fields. Otherwise a body
          // parameter supplies a raw body.
          if (param is RequestParamsForm paramForm && paramForm.Name2Parameter!=null && paramForm.Name2Parameter.Count>0)
          foreach (var pair2 in paramForm.Name2Parameter)
          {
            request.AddParameter(pair2.Key, pair2.Value);
          }
          else  if (param is RequestParamsBody paramBody)
          {
            request.Body = paramBody.Body;
          }


          RequestModelPostProcess?.Invoke(request);
          
          id2Request[pair.Key] = request.Send();

          // Example: with 3 requests running and 10 queued, 5 start here and the other 5 stay
          // queued for later ticks.
          if (id2Request.Count >= NumberOfRequests) break;
        }

        foreach (var id in toRemove)
        {
          id2Parameter.Remove(id);
        }

      }

      // когда все выполнено, подчищаем за собой и запускаем коллбэк
      if (id2Request.Count == 0 && id2ParameterInProgress.Count == 0 )
      {
	      EditorApplication.update -= WaitForEnd;
	      
        inProgress = false;
	      onComplete();
      }

      
      
    }


  }
}
