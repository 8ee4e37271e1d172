using System;
using Connectivity.Request.Runtime.Util;
using Connectivity.Request.Runtime.Services;
using Connectivity.Request.Runtime.Serialization;
using Connect.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Connectivity.Request.Runtime
{
    /// <summary>
    ///     This is a notification class for RequestExecutor class, but mainly used
    ///     by the RequestRecorder class.
    /// </summary>
    public abstract class RequestExecutorNotification
    {
        /// <summary>
        /// Script context stamped onto every request's event arguments; the executor reads it once
        /// at construction, so it must be ready before the executor is built.
        /// </summary>
        internal abstract ScriptEventArgs ScriptEventArgs { get; }
        /// <summary>
        /// Return false to skip ExecuteRequest; begin and end events still fire for the request
        /// either way.
        /// </summary>
        internal virtual bool PreRequestExecution(RequestContext rc, IRequest req)
        {
            return true;
        }
        /// <summary>
        /// When false, the synchronous executor swallows exceptions from pre-execution and
        /// ExecuteRequest instead of rethrowing them.
        /// </summary>
        internal virtual bool ThrowExecutionException
        {
            get { return true; }
        }
        /// <summary>
        /// Runs after StopExecution and before the end event; passed by ref so an override may swap
        /// the result arguments that listeners receive.
        /// </summary>
        internal virtual void PostRequestExecution(RequestContext rc, IRequest req, ref RequestResultEventArgs reqResultEventArgs)
        {

        }
        /// <summary>
        /// The flag is true only when the exception came out of ExecuteRequest itself, not from
        /// setup or notification hooks.
        /// </summary>
        internal virtual void ExceptionOccurred(Exception ex, bool isRequestExecutionException)
        {
        }
        internal virtual void ExecutorClose(){}

    }


    /// <summary>
    /// Used when no recorder is attached: no script context and every hook left at its default.
    /// </summary>
    internal class DefaultRequestExecutorNotification : RequestExecutorNotification
    {
        private ScriptEventArgs m_scriptEventArgs = new ScriptEventArgs(ScriptType.None, string.Empty);
        public DefaultRequestExecutorNotification() { }
        internal override ScriptEventArgs ScriptEventArgs { get { return m_scriptEventArgs; } }
    }
    /// <summary>
    ///     This class will execute the actual request.
    /// </summary>
    public class RequestExecutor
    {
        private ScriptEventArgs m_scriptEventArgs = new ScriptEventArgs(ScriptType.None, string.Empty);

        private RequestRuntime m_runtime;
        private RuntimeServiceManager m_serviceManager;
        private RequestExecutorNotification m_reqExecNotification;
        
        internal RequestExecutor(RequestRuntime runtime, RuntimeServiceManager serviceManager)
        {
            m_runtime = runtime;
            m_serviceManager = serviceManager;
            m_reqExecNotification = new DefaultRequestExecutorNotification();
            m_scriptEventArgs = m_reqExecNotification.ScriptEventArgs;
        }

        internal RequestExecutor(RequestRuntime runtime, RuntimeServiceManager serviceManager, RequestExecutorNotification recExecNotification)
        {
            m_runtime = runtime;
            m_serviceManager = serviceManager;
            m_reqExecNotification = recExecNotification;
            m_scriptEventArgs = m_reqExecNotification.ScriptEventArgs;
        }

        /// <summary>
        ///     The script context the requests are executed in.
        /// </summary>
        internal ScriptEventArgs ScriptEventArgs { get { return m_scriptEventArgs; } }
        

        /// <summary>
        ///     Execute a synchronous request. This is the same as calling Execute with
        ///     reqInstance set to null.
        /// </summary>
        /// <param name="req">Request to be executed.</param>
        public void Execute(IRequest req)
        {
            Execute(req, null);
        }
        /// <summary>
        ///     Execute a synchronous request.
        /// </summary>
        /// <param name="req">Request to be executed.</param>
        /// <param name="reqInstance">The RequestInstance if one already exists.</param>
        /// <remarks>
        ///     After the request executes, FireRequestEndEvent is called on the runtime
        ///     passing in the RequestResultEventArgs. This will allow any registered end
        ///     listeners to see the result.
        /// </remarks>
        public void Execute(IRequest req, RequestInstance reqInstance)
        {
            // True only while ExecuteRequest is running, so the catch can tell a request failure
            // from a pre-execution failure.
            bool blnExecuting = false;

            try
            {
                // A caller-supplied instance keeps its id; otherwise one is made from the
                // request's resolved header.
                if (reqInstance == null)
                {
                    // Script mode changes how the request attribute is resolved.
                    bool isScript = this.ScriptEventArgs.Type != ScriptType.None;
                    RequestHeader reqHeader = new RequestHeader(
                        RequestResolver.GetRequestAttributeIRequest(req, isScript));

                    reqInstance = new RequestInstance(reqHeader.Id);
                }

                RequestEventArgs reqArgs = null;
                // Any failure building the event arguments is wrapped with the request type and
                // ids; no begin or end event fires in that case.
                try
                {
                    reqArgs = req.GetRequestEventArgs();                    
                    reqArgs.SetAttributes(this.ScriptEventArgs, reqInstance.InstanceId, Thread.CurrentThread.ManagedThreadId);
                }
                catch (Exception ex)
                {
                    throw new RequestRuntimeException("Request Event Arguments", ex, 
                        req.GetType(), reqInstance.ClassId, reqInstance.InstanceId,
                        RequestRuntimeExceptionEnum.GetRequestEventArgs);
                }

                RequestContext requestContext = new RequestContext(
                    m_serviceManager, reqArgs, reqInstance, null);
                
                // Begin fires before PreRequestExecution, so listeners see the request even if the
                // notification then skips or fails it.
                m_runtime.FireRequestBeginEvent(reqArgs);
                
                try
                {
                    if (m_reqExecNotification.PreRequestExecution(requestContext, req))
                    {
                        blnExecuting = true;
                        requestContext.RequestInstance.StartExecution();
                        req.ExecuteRequest(requestContext);
                        // Reset after success so a later failure is not reported as an execution
                        // failure.
                        blnExecuting = false;
                    }
                }
                catch (Exception ex)
                {
                    //if exception caught before ExecuteRequest is called
                    //then there is no exception to throw in the RequestInstance.
                    if (blnExecuting)
                    {
                        // The failure is stored on the instance, not only thrown, so result
                        // listeners and the recorder can see it.
                        requestContext.RequestInstance.ExecutionException = 
                            new RequestRuntimeException("Request Execution", ex, 
                            reqArgs, RequestRuntimeExceptionEnum.ExecuteRequest);
                    }
                    else
                    {
                        blnExecuting = false;
                    }

                    // A notification that returns false here lets the request finish normally,
                    // with the end event still fired.
                    if(m_reqExecNotification.ThrowExecutionException)
                        throw;
                }
                finally
                {
                    // Runs even when the request was skipped or failed, so the end event always
                    // carries a stopped timer.
                    requestContext.RequestInstance.StopExecution();                    
                
                    RequestResultEventArgs reqResultEventArgs = new RequestResultEventArgs(
                        m_scriptEventArgs, reqArgs, requestContext);
                    
                    // The end event fires even if PostRequestExecution throws, such as the
                    // recorder rethrowing a stored exception.
                    try
                    {
                        m_reqExecNotification.PostRequestExecution(requestContext, req, ref reqResultEventArgs);
                    }
                    finally
                    {
                        m_runtime.FireRequestEndEvent(reqResultEventArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one from the end listeners, reaches the notification
                // before it propagates.
                m_reqExecNotification.ExceptionOccurred(ex, blnExecuting);
                throw;
            }            
        }

        /// <summary>
        ///     Executes an asynchronous request. The requestor is responsible for providing 
        ///     the delegate when the request completes.
        /// </summary>
        /// <param name="req">Request to execute</param>
        /// <param name="requestCompleteDelegate">Delegate called after expected completion</param>
        public void ExecuteAsync(IRequest req, RequestCompleteDelegate requestCompleteDelegate)
        {
            bool isScript = this.ScriptEventArgs.Type != ScriptType.None;
            RequestHeader reqHeader = new RequestHeader(
                RequestResolver.GetRequestAttributeIRequest(req, isScript));

            RequestInstance reqInstance = new RequestInstance(reqHeader.Id);

            this.ExecuteAsync(req, reqInstance, requestCompleteDelegate);
        }
        internal void ExecuteAsync(IRequest req, RequestInstance reqInst, RequestCompleteDelegate requestCompleteDelegate)
        {
            // A task runs BeginExecute on a thread pool thread; EndExecute receives that task
            // when it ends.
            ExecutionContext context = new ExecutionContext(req, reqInst, requestCompleteDelegate, null);

            Task.Run(() => BeginExecute(context)).ContinueWith(EndExecute);
        }

        /// <summary>
        /// Runs on the background thread; failures are stored on the context or instance so
        /// EndExecute can report them to the completion delegate.
        /// </summary>
        private ExecutionContext BeginExecute(ExecutionContext context)
        {
            bool blnExecuting = false;
            RequestEventArgs eventArgs = null;

            try
            {
                try
                {
                    eventArgs = context.Request.GetRequestEventArgs();
                    // A copy of the script context is given to each async request instead of the
                    // shared instance.
                    eventArgs.SetAttributes(new ScriptEventArgs(this.ScriptEventArgs), 
                        context.RequestInstance.InstanceId, Thread.CurrentThread.ManagedThreadId);
                }
                catch (Exception ex)
                {
                    context.Exception = new RequestRuntimeException("Request Event Arguments", ex,
                        context.Request.GetType(), context.RequestInstance.ClassId,
                        context.RequestInstance.InstanceId, RequestRuntimeExceptionEnum.GetRequestEventArgs);

                    // No begin event fires in this case; EndExecute then skips the end event and
                    // passes this exception to the completion delegate.
                    return context;
                }

                RequestContext requestContext = null;
                try
                {
                    requestContext = new RequestContext(m_serviceManager, eventArgs, context.RequestInstance, 
                        context.PercentCompleted);
                    
                    m_runtime.FireRequestBeginEvent(eventArgs);
                    
                    if (m_reqExecNotification.PreRequestExecution(requestContext, context.Request))
                    {
                        blnExecuting = true;
                        requestContext.RequestInstance.StartExecution();
                        context.Request.ExecuteRequest(requestContext);
                        blnExecuting = false;
                    }
                }
                catch (Exception ex)
                {
                    //if exception caught before ExecuteRequest is called
                    //then there is no exception to throw in the RequestInstance.
                    if (blnExecuting)
                    {
                        requestContext.RequestInstance.ExecutionException = 
                            new RequestRuntimeException("Request Execution", ex, 
                            eventArgs, RequestRuntimeExceptionEnum.ExecuteRequest);
                    }
                    else
                    {
                        blnExecuting = false;
                        // Unlike the synchronous path, a pre-execution exception is stored on the
                        // instance rather than thrown.
                        requestContext.RequestInstance.ExecutionException = ex;
                    }
                }
                finally
                {    
                    // This assumes the RequestContext constructor succeeded; otherwise the null
                    // context throws here and reaches the outer catch.
                    requestContext.RequestInstance.StopExecution();                    
                    context.RequestContext = requestContext;
                }
            }
            catch (Exception ex)
            {
                m_reqExecNotification.ExceptionOccurred(ex, blnExecuting);
                // The rethrow fails the task, and EndExecute catches it from the task's result.
                throw; //Need to propagate the exception for proper async processing.
            }

            return context;
        }

        
        /// <summary>
        /// Completion callback: fires the end event, reports the exception and always calls the
        /// completion delegate when a context exists.
        /// </summary>
        private void EndExecute(Task<ExecutionContext> result)
        {
            bool executionExceptionOccurred = false;
            ExecutionContext context = null;
            Exception ex = null;
            RequestResultEventArgs reqResultEventArgs = null;

            try
            {
                // GetResult rethrows any exception that escaped BeginExecute as it was, not
                // wrapped; the catch below turns it into the reported exception.
                context = result.GetAwaiter().GetResult();

                if (context.Exception != null)
                {
                    ex = context.Exception;                    
                }
                else
                {
                    reqResultEventArgs = new RequestResultEventArgs(
                        context.RequestContext.RequestArgs.ScriptEventArgs,
                        context.RequestContext.RequestArgs, context.RequestContext);

                    // Only a failure of ExecuteRequest itself is wrapped as ExecuteRequest; a
                    // pre-execution failure is stored on the instance as it was thrown.
                    RequestRuntimeException execEx = context.RequestContext.RequestInstance.ExecutionException as RequestRuntimeException;
                    executionExceptionOccurred = execEx != null && execEx.ExceptionType == RequestRuntimeExceptionEnum.ExecuteRequest;
                    Exception topMostException = context.RequestContext.RequestInstance.TopMostException();
                    if (topMostException != null)
                    {
                        // A runtime wrapper is unwrapped so the completion delegate gets the
                        // underlying exception.
                        if (topMostException is RequestRuntimeException && topMostException.InnerException != null)
                            ex = topMostException.InnerException;
                        else
                            ex = topMostException;
                    }

                    m_reqExecNotification.PostRequestExecution(context.RequestContext, context.Request, ref reqResultEventArgs);
                }           
            }
            catch (Exception e)
            {
                ex = e;
            }
            finally
            {
                if (reqResultEventArgs != null)
                {
                    // Listener failures are ignored so the completion delegate still runs.
                    try { m_runtime.FireRequestEndEvent(reqResultEventArgs); }
                    catch { }
                }

                if (ex != null)
                {
                    // If the notification itself throws, that newer exception replaces the one
                    // handed to the delegate.
                    try { m_reqExecNotification.ExceptionOccurred(ex, executionExceptionOccurred); }
                    catch (Exception newEx) { ex = newEx; }
                }

                if (context != null)
                {
                    // Reached even on failure; when the task failed, context stays null and no
                    // delegate is called.
                    context.Completed.Invoke(context.Request, ex);
                }
            }
        }
    }
}
