/*
 * Drives the request runtime with a request type of the tests' own. EchoLibrary registers
 * EchoRequest when the runtime starts, and the request is then run directly, asynchronously,
 * through recorders that write a package, and read back by the serializer. Each test starts its
 * own runtime and stops it at the end. The counter and the context kept on EchoRequest show
 * whether and how a request ran, and the recorded packages are opened afterwards to check the
 * recording, its summary and its manifest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Connectivity.Request.Runtime;
using Connectivity.Request.Runtime.Attributes;
using Connectivity.Request.Runtime.Serialization;
using Xunit;

namespace Connect.Tests
{
    /// <summary>
    /// A request of the tests' own: upper-cases its text, or throws when asked to.
    /// </summary>
    [Request("Echo", 2, EchoRequest.ID)]
    public class EchoRequest : IRequest
    {
        /// <summary>
        /// The id in the Request attribute and the registry key are the same constant; the
        /// deserialize test expects a recorded request to be resolved to this type through the
        /// registry.
        /// </summary>
        public const string ID = "5d0f3c4e-2b1a-4c55-9a63-0e7f6d1b2a90";

        public string Text;
        public string Result;
        public bool Fail;
        /// <summary>
        /// Counts calls to ExecuteRequest, so a test can tell whether an executor actually ran the
        /// request, for instance a rebaseline recorder that should not.
        /// </summary>
        public int Executions;
        /// <summary>
        /// Holds the context of the latest execution; the deserialize test reuses it and compares
        /// its instance id.
        /// </summary>
        public RequestContext Context;

        public RequestEventArgs GetRequestEventArgs() { return new RequestEventArgs(this); }

        public void ExecuteRequest(RequestContext rContext)
        {
            Context = rContext;
            Executions++;
            // The exception is thrown before Result is set, so a failed request keeps Result null,
            // and its message carries the text, for example "failed x".
            if (Fail) { throw new InvalidOperationException("failed " + Text); }
            Result = Text.ToUpperInvariant();
        }

        /// <summary>
        /// Input is one Text element and output one Result element, read and written alike; the
        /// version argument is ignored.
        /// </summary>
        public void ReadRequestInputXml(RequestContext rContext, XmlReader reader, long version) { Text = reader.ReadElementString("Text"); }
        public void ReadRequestOutputXml(RequestContext rContext, XmlReader reader, long version) { Result = reader.ReadElementString("Result"); }
        public void WriteRequestInputXml(RequestContext rContext, XmlWriter writer) { writer.WriteElementString("Text", Text); }
        public void WriteRequestOutputXml(RequestContext rContext, XmlWriter writer) { writer.WriteElementString("Result", Result); }
        public bool ValidateRequest(RequestContext rContext, ref string message) { return true; }
    }

    /// <summary>
    /// Registers EchoRequest when the runtime starts.
    /// </summary>
    public class EchoLibrary : IRequestLibrary
    {
        public RequestRuntime Runtime;

        /// <summary>
        /// Uses Runtime, so that field must be set before the runtime starts; a second set of the
        /// same key throws, as the last test shows.
        /// </summary>
        public void RequestRuntimeStart() { Runtime.RegistryService[EchoRequest.ID] = typeof(EchoRequest); }
        public void RequestRuntimeStop() { }
    }

    public class RequestRuntimeTests
    {
        private static RequestRuntime StartRuntime()
        {
            EchoLibrary library = new EchoLibrary();
            RequestRuntime runtime = new RequestRuntime(library);
            // The library gets the runtime after construction but before Start, because
            // registration happens at start and goes through this field.
            library.Runtime = runtime;
            runtime.Start();
            return runtime;
        }

        private static string NewPackagePath()
        {
            // A new file for each package keeps tests from writing into each other's packages.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
        }

        private static string ReadPart(string path, Func<RequestPackage, Stream> part)
        {
            // Opens the package, reads the part chosen by the delegate to its end, and closes the
            // package even when reading throws.
            RequestPackage package = RequestPackage.Open(path);
            try
            {
                using (StreamReader reader = new StreamReader(part(package))) { return reader.ReadToEnd(); }
            }
            finally
            {
                package.Close();
            }
        }

        [Fact]
        public void ExecuteFiresBeginAndEndAndLetsTheRequestsExceptionThrough()
        {
            RequestRuntime runtime = StartRuntime();
            List<string> events = new List<string>();
            RequestResultEventArgs end = null;
            runtime.RequestBegin += (s, e) => events.Add("begin " + e.RequestAttribute.Name);
            runtime.RequestEnd += (s, e) => { events.Add("end"); end = e; };

            EchoRequest ok = new EchoRequest { Text = "abc" };
            runtime.RequestExecutor.Execute(ok);
            Assert.Equal("ABC", ok.Result);
            Assert.Equal(new[] { "begin Echo", "end" }, events);
            // A request that succeeds reaches RequestEnd with no exception.
            Assert.Null(end.Exception);

            EchoRequest bad = new EchoRequest { Text = "x", Fail = true };
            InvalidOperationException thrown = Assert.Throws<InvalidOperationException>(() => runtime.RequestExecutor.Execute(bad));
            // Execute lets the request's own exception out, while RequestEnd sees it wrapped, with
            // the original as InnerException.
            Assert.Same(thrown, end.Exception.InnerException);
            runtime.Stop();
        }

        [Fact]
        public void ExecuteAsyncCallsTheCompletionDelegateWithTheRequestsOwnException()
        {
            RequestRuntime runtime = StartRuntime();
            EchoRequest ok = new EchoRequest { Text = "abc" };
            EchoRequest bad = new EchoRequest { Text = "x", Fail = true };
            List<Tuple<IRequest, Exception>> completed = new List<Tuple<IRequest, Exception>>();
            // Counts down both completions; the delegate can run on other threads, hence the lock
            // around the list.
            CountdownEvent done = new CountdownEvent(2);
            RequestCompleteDelegate complete = (req, ex) => { lock (completed) { completed.Add(Tuple.Create(req, ex)); } done.Signal(); };

            runtime.RequestExecutor.ExecuteAsync(ok, complete);
            runtime.RequestExecutor.ExecuteAsync(bad, complete);

            // The wait is bounded by ten seconds, so a lost completion fails the test instead of
            // hanging it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.Contains(completed, c => c.Item1 == ok && c.Item2 == null);
            Tuple<IRequest, Exception> failed = completed.Find(c => c.Item1 == bad);
            // Unlike RequestEnd, the async completion gets the request's own exception, not a
            // wrapper.
            Assert.IsType<InvalidOperationException>(failed.Item2);
            Assert.Equal("failed x", failed.Item2.Message);
            Assert.Equal("ABC", ok.Result);
            runtime.Stop();
        }

        [Fact]
        public void RecorderWritesEachRequestIntoAValidPackage()
        {
            RequestRuntime runtime = StartRuntime();
            List<string> scripts = new List<string>();
            // A recorder is expected to raise one ScriptBegin and one ScriptEnd of type Record
            // over its life.
            runtime.ScriptBegin += (s, e) => scripts.Add("begin " + e.Type);
            runtime.ScriptEnd += (s, e) => scripts.Add("end " + e.Type);
            string path = NewPackagePath();

            RequestRecorder recorder = runtime.CreateRequestRecorder(path, false);
            recorder.RequestExecutor.Execute(new EchoRequest { Text = "one" });
            // The same request class twice, then a failing one, giving three executions in all.
            recorder.RequestExecutor.Execute(new EchoRequest { Text = "one" });
            // The failing request is still recorded, with its exception message kept in an ExMsg
            // attribute.
            Assert.Throws<InvalidOperationException>(() => recorder.RequestExecutor.Execute(new EchoRequest { Text = "two", Fail = true }));
            // Close finishes the package; its parts are read only after this.
            recorder.Close();

            Assert.Equal(new[] { "begin Record", "end Record" }, scripts);
            string recording = ReadPart(path, p => p.RecordingStream);
            // Splitting on the element text gives one more piece than there are occurrences, so
            // three recorded requests give four pieces and a count of 3.
            Assert.Equal(3, recording.Split("<Request>").Length - 1);
            Assert.Contains("<Name>Echo</Name>", recording);
            Assert.Contains("<Version>2</Version>", recording);
            Assert.Contains("<Text>one</Text>", recording);
            Assert.Contains("<Result>ONE</Result>", recording);
            Assert.Contains("ExMsg=\"failed two\"", recording);

            XmlDocument summary = new XmlDocument();
            summary.LoadXml(ReadPart(path, p => p.RecordSummaryStream));
            Assert.Equal("3", summary.DocumentElement.GetAttribute("Executions"));
            XmlNodeList classes = summary.SelectNodes("/RecordSummary/RequestClass/@Executions");
            // The summary is expected to list two RequestClass entries with 2 and 1 executions, in
            // that order, adding up to the 3 on the root.
            Assert.Equal(new[] { "2", "1" }, new[] { classes[0].Value, classes[1].Value });

            RequestPackage package = RequestPackage.Open(path);
            string error;
            Assert.True(package.IsValidRecordingPackage(out error), error);
            // The manifest carries the same execution count as the summary.
            Assert.Equal("3", package.Manifest.Properties["Manifest.RequestExecutions"]);
            package.Close();

            // Delete(true) is expected to report success and to remove the package file.
            Assert.True(recorder.Delete(true));
            Assert.False(File.Exists(path));
            runtime.Stop();
        }

        [Fact]
        public void LockedRecorderRunsWithoutRecordingAndRebaselineRecordsWithoutRunning()
        {
            RequestRuntime runtime = StartRuntime();
            string lockedPath = NewPackagePath();
            RequestRecorder recorder = runtime.CreateRequestRecorder(lockedPath, false);
            EchoRequest unrecorded = new EchoRequest { Text = "hidden" };
            // While the lock is held the request still runs but is not recorded.
            using (recorder.CreateRecorderLock())
            {
                recorder.RequestExecutor.Execute(unrecorded);
            }
            recorder.RequestExecutor.Execute(new EchoRequest { Text = "shown" });

            string rebaselinePath = NewPackagePath();
            // The true flag makes a rebaseline recorder: requests are recorded but not executed,
            // so Executions stays 0.
            RequestRecorder rebaseline = runtime.CreateRequestRecorder(rebaselinePath, true);
            EchoRequest notRun = new EchoRequest { Text = "rebased" };
            rebaseline.RequestExecutor.Execute(notRun);

            string emptyPath = NewPackagePath();
            RequestRecorder empty = runtime.CreateRequestRecorder(emptyPath, false);
            // Every request of this recorder runs under the lock, so its recording stays empty.
            using (empty.CreateRecorderLock())
            {
                empty.RequestExecutor.Execute(new EchoRequest { Text = "hidden" });
            }
            // These recorders are not closed; the runtime is stopped before their packages are
            // read, and the test expects Stop to finish them.
            runtime.Stop();

            Assert.Equal(1, unrecorded.Executions);
            string recording = ReadPart(lockedPath, p => p.RecordingStream);
            Assert.DoesNotContain("hidden", recording);
            Assert.Contains("<Text>shown</Text>", recording);

            Assert.Equal(0, notRun.Executions);
            Assert.Contains("<Text>rebased</Text>", ReadPart(rebaselinePath, p => p.RecordingStream));

            XmlDocument nothingRecorded = new XmlDocument();
            nothingRecorded.LoadXml(ReadPart(emptyPath, p => p.RecordingStream));
            // A recording with no requests still has a root element, with no children.
            Assert.Empty(nothingRecorded.DocumentElement.ChildNodes);
        }

        [Fact]
        public void DeserializeResolvesTheRecordedRequestFromTheRegistry()
        {
            RequestRuntime runtime = StartRuntime();
            string path = NewPackagePath();
            RequestRecorder recorder = runtime.CreateRequestRecorder(path, false);
            EchoRequest recorded = new EchoRequest { Text = "back" };
            recorder.RequestExecutor.Execute(recorded);
            recorder.Close();

            // Whitespace is ignored so the reader does not stop on the whitespace between the
            // recorded elements.
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true };
            using (XmlReader reader = XmlReader.Create(new StringReader(ReadPart(path, p => p.RecordingStream)), settings))
            {
                // Puts the reader on the first Request element, where Deserialize starts.
                reader.ReadToFollowing("Request");
                RecordedRequestInstance instance;
                // Reuses the context of the recorded execution; the returned instance is expected
                // to carry that execution's instance id.
                EchoRequest read = (EchoRequest)new RequestSerializer().Deserialize(recorded.Context, reader, out instance, false);
                Assert.Equal("back", read.Text);
                // Both the input and the output come back from the recording.
                Assert.Equal("BACK", read.Result);
                Assert.Equal(recorded.Context.RequestInstance.InstanceId, instance.InstanceId);
            }
            runtime.Stop();
        }

        [Fact]
        public void RegistryKeyIsSetOnceOnly()
        {
            RequestRuntime runtime = StartRuntime();
            Assert.Equal(typeof(EchoRequest), runtime.RegistryService[EchoRequest.ID]);
            // Setting an existing key throws even with another type; Assert.Throws requires
            // exactly System.Exception, not a subclass.
            Assert.Throws<Exception>(() => runtime.RegistryService[EchoRequest.ID] = typeof(string));
            runtime.Stop();
        }
    }
}
