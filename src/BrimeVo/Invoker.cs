/*
 * A singleton queue of callbacks that runs on Unity's fixed-update loop and survives scene loads.
 * The Add overloads wrap delegates in InvokeRequest and append them under a lock on the queue.
 * FixedUpdate drains the queue, counts each request's delay down and runs the ones that are due,
 * then puts the waiting ones back. PurgeMessages drains it the same way but drops requests flagged
 * as messages. StartCoroutine hands a delegate's enumerator to Unity's coroutine runner on this
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelneTro;
using UnityEngine;

namespace BrimeVo
{
  public class Invoker : MonoBehaviour
  {
    /// <summary>
    /// Set by Awake, so Instance is null until an Invoker has woken, and the most recent Awake
    /// wins.
    /// </summary>
    private static Invoker s_instance;
    private List<Invoker.InvokeRequest> queue = new List<Invoker.InvokeRequest>();

    public static Invoker Instance
    {
      get
      {
        return Invoker.s_instance;
      }
    }

    private void Awake()
    {
      Invoker.s_instance = this;
      UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
    }

    public void Add(Invoker.InvokeRequest.FunxRequest funx)
    {
      this.Add(new Invoker.InvokeRequest(funx));
    }

    public void Add(Invoker.InvokeRequest.FunxRequestWith1Arg funx, object arg)
    {
      this.Add(new Invoker.InvokeRequest(funx, arg));
    }

    public void Add(Invoker.InvokeRequest request)
    {
      lock (this.queue)
        this.queue.Add(request);
    }

    public void AddForInvokeLater(float delayTime, Invoker.InvokeRequest.FunxRequest funx)
    {
      this.Add(new Invoker.InvokeRequest(funx)
      {
        DelayTime = delayTime
      });
    }

    /// <summary>
    /// The outer loop repeats while the queue has items, so requests added by callbacks during this
    /// pass also run in this pass. Waiting requests go to requestList and return only after the
    /// loop; that keeps the loop from cycling on them.
    /// </summary>
    public void FixedUpdate()
    {
      List<Invoker.InvokeRequest> requestList = new List<Invoker.InvokeRequest>();
      while (this.queue.Count > 0)
      {
        lock (this.queue)
        {
          List<Invoker.InvokeRequest> invokeRequestList = new List<Invoker.InvokeRequest>();
          invokeRequestList.AddRange(this.queue);
          this.queue.Clear();
          WELRITEC.ListUtil.ForEach<Invoker.InvokeRequest>(invokeRequestList, item =>
          {
            try
            {
              // Inside FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 step, a delay of
              // 0.05 becomes 0.03, 0.01 and then -0.01, so the request runs on the third call.
              item.DelayTime -= Time.deltaTime;
              if (item.DelayTime <= 0f)
                item.funx();
              else
                requestList.Add(item);
            }
            catch (Exception ex)
            {
              // A request whose callback throws is logged and dropped, not queued again, and the
              // rest of the batch still runs.
              SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, this.GetType() + " error: " + ex);
            }
          });
        }
      }
      // Puts the requests that are still waiting back, after any queued during this pass.
      if (requestList.Count <= 0)
        return;
      lock (this.queue)
        this.queue.AddRange(requestList);
    }

    /// <summary>
    /// Starts the coroutine by method name, so InvokeCoroutine must keep that name; with two
    /// arguments the call resolves to MonoBehaviour's (string, object) overload, not this method.
    /// </summary>
    public void StartCoroutine(Invoker.CoroutineRequestDelegate coRequest)
    {
      this.StartCoroutine("InvokeCoroutine", coRequest);
    }

    /// <summary>
    /// Unity iterates the delegate's enumerator, so the work runs on this persistent GameObject.
    /// </summary>
    private IEnumerator InvokeCoroutine(Invoker.CoroutineRequestDelegate coRequest)
    {
      return coRequest();
    }

    public void PurgeMessages()
    {
      // Taken before draining, so the purged count is everything drained minus what is kept.
      int count = this.queue.Count;
      List<Invoker.InvokeRequest> requestList = new List<Invoker.InvokeRequest>();
      while (this.queue.Count > 0)
      {
        lock (this.queue)
        {
          List<Invoker.InvokeRequest> invokeRequestList = new List<Invoker.InvokeRequest>();
          invokeRequestList.AddRange(this.queue);
          this.queue.Clear();
          WELRITEC.ListUtil.ForEach<Invoker.InvokeRequest>(invokeRequestList, item =>
          {
            try
            {
              if (item._isMessage)
                return;
              requestList.Add(item);
            }
            catch (Exception ex)
            {
              SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, this.GetType() + " error: " + ex);
            }
          });
        }
      }
      int purgedCount = count - requestList.Count;
      SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, purgedCount.ToString() + " Messages Purged from Invoker Queue");
      if (requestList.Count <= 0)
        return;
      lock (this.queue)
        this.queue.AddRange(requestList);
    }

    public delegate IEnumerator CoroutineRequestDelegate();

    public class InvokeRequest
    {
      internal Invoker.InvokeRequest.FunxRequest _funx;
      internal Invoker.InvokeRequest.FunxRequestWith1Arg _funx1Arg;
      internal object _arg;
      /// <summary>
      /// Set only by the two constructors that take isMessage; the Add overloads here leave it
      /// false, so PurgeMessages keeps those requests.
      /// </summary>
      internal bool _isMessage;
      /// <summary>
      /// Defaults to 0, so a request added without a delay runs on the next FixedUpdate.
      /// </summary>
      internal float m_delayTime;

      public float DelayTime
      {
        get
        {
          return this.m_delayTime;
        }
        set
        {
          this.m_delayTime = value;
        }
      }

      public InvokeRequest(Invoker.InvokeRequest.FunxRequest funx)
      {
        this._funx = funx;
      }

      public InvokeRequest(Invoker.InvokeRequest.FunxRequest funx, bool isMessage)
      {
        this._funx = funx;
        this._isMessage = isMessage;
      }

      public InvokeRequest(Invoker.InvokeRequest.FunxRequestWith1Arg funx, object arg)
      {
        this._funx1Arg = funx;
        this._arg = arg;
      }

      public InvokeRequest(Invoker.InvokeRequest.FunxRequestWith1Arg funx, object arg, bool isMessage)
      {
        this._funx1Arg = funx;
        this._arg = arg;
        this._isMessage = isMessage;
      }

      /// <summary>
      /// If both delegates are set, only the one without an argument runs. If neither is set it
      /// logs a warning and does nothing.
      /// </summary>
      public void funx()
      {
        if (this._funx == null && this._funx1Arg == null)
          SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.WARN, this.GetType() + " funx is null");
        if (this._funx != null)
          this._funx();
        else if (this._funx1Arg != null)
          this._funx1Arg(this._arg);
      }

      public delegate void FunxRequest();

      public delegate void FunxRequestWith1Arg(object arg);
    }
  }
}
