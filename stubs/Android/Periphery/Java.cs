// Stands in for Java (Java.IO, Java.Net, Java.Interop; Java.Util.Concurrent, which 002 only imports): streams over the file system; sockets that reach only this machine.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        public string Path { get; }
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        public override string ToString() => Path;
    }

    public abstract class InputStream : Java.Lang.Object
    {
        /// <summary>Fills the buffer as far as it can; -1 at the end of the stream.</summary>
        public abstract int Read(byte[] b);
        public virtual void Close() => Dispose();
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] b, int off, int len);
        public virtual void Close() => Dispose();
    }

    public class FileInputStream : InputStream
    {
        readonly FileStream stream;
        public FileInputStream(File file) { stream = new FileStream(file.Path, FileMode.Open, FileAccess.Read); }
        public override int Read(byte[] b) { int n = stream.Read(b, 0, b.Length); return n == 0 && b.Length > 0 ? -1 : n; }
        protected override void Dispose(bool disposing) { if (disposing) stream.Dispose(); }
    }

    public class FileOutputStream : OutputStream
    {
        readonly FileStream stream;
        public FileOutputStream(File file) { stream = new FileStream(file.Path, FileMode.Create, FileAccess.Write); }
        public override void Write(byte[] b, int off, int len) => stream.Write(b, off, len);
        protected override void Dispose(bool disposing) { if (disposing) stream.Dispose(); }
    }
}

namespace Java.Net
{
    public abstract class SocketAddress : Java.Lang.Object { }

    /// <summary>Host and port; like Java it resolves the host name when made (IsUnresolved when that fails).</summary>
    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string hostname, int port)
        {
            HostName = hostname;
            Port = port;
            if (IPAddress.TryParse(hostname, out var literal)) Address = literal;
            else try { Address = Dns.GetHostAddresses(hostname)[0]; } catch (Exception) { }
        }
        public string HostName { get; }
        public int Port { get; }
        internal IPAddress Address { get; }
        public bool IsUnresolved => Address == null;
    }

    public class ConnectException : Java.IO.IOException
    {
        public ConnectException(string message) : base(message) { }
    }

    public class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException(string message) : base(message) { }
    }

    /// <summary>
    /// A TCP client socket. The stand-in device's network is this machine only: a connection to a loopback
    /// address is made for real, any other address fails at once as an unreachable network.
    /// </summary>
    public class Socket : Java.Lang.Object
    {
        readonly System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();

        public async Task ConnectAsync(SocketAddress endpoint, int timeout)
        {
            var address = (InetSocketAddress)endpoint;
            if (address.IsUnresolved) throw new ConnectException("failed to connect to " + address.HostName + ": Unable to resolve host");
            if (!IPAddress.IsLoopback(address.Address)) throw new ConnectException("failed to connect to " + address.HostName + ": Network is unreachable");
            using var cts = new CancellationTokenSource(timeout > 0 ? timeout : Timeout.Infinite);
            try { await client.ConnectAsync(address.Address, address.Port, cts.Token); }
            catch (OperationCanceledException) { throw new SocketTimeoutException("failed to connect to " + address.HostName + " after " + timeout + "ms"); }
            catch (System.Net.Sockets.SocketException e) { throw new ConnectException("failed to connect to " + address.HostName + ": " + e.Message); }
        }

        protected override void Dispose(bool disposing) { if (disposing) client.Dispose(); }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that Java code calls by the given name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>Only imported by 002; one plain type so the import resolves.</summary>
    public partial class TimeUnit : Java.Lang.Object { }
}
