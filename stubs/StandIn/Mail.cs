// Stand-in for the mail server that GetOrderCsv's Form1 sends its notice mail to (SMTP with STARTTLS
// and AUTH LOGIN/PLAIN), served by the NuGet package SmtpServer. Any account listed in the data
// file's "smtpAccounts" may log in; each received message is written as a .eml file to <out>/mail/.
// The certificate comes from stubs/make-cert.sh (PEM, with key.pem beside it) or a PFX file.
using System.Buffers;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

public static class Mail
{
    public static SmtpServer.SmtpServer Start(State st, int port, string certPath, CancellationToken stop)
    {
        var cert = LoadCertificate(certPath);
        var options = new SmtpServerOptionsBuilder()
            .ServerName("localhost")
            .Endpoint(e =>
            {
                e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).IsSecure(false).AuthenticationRequired(true);
                // With a certificate: STARTTLS is offered and AUTH only after it, as the client expects.
                if (cert != null) e.Certificate(cert).AllowUnsecureAuthentication(false);
                else e.AllowUnsecureAuthentication(true);
            })
            .Build();
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new Accounts(st));
        services.Add(new Folder(Path.Combine(st.OutDir, "mail")));
        var server = new SmtpServer.SmtpServer(options, services);
        _ = server.StartAsync(stop);
        return server;
    }

    static X509Certificate2 LoadCertificate(string path)
    {
        if (!File.Exists(path))
        {
            Console.Error.WriteLine($"StandIn: no certificate at {path} (run stubs/make-cert.sh); SMTP runs without STARTTLS");
            return null;
        }
        if (path.EndsWith(".pfx", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".p12", StringComparison.OrdinalIgnoreCase))
            return X509CertificateLoader.LoadPkcs12FromFile(path, null);
        var key = Path.Combine(Path.GetDirectoryName(path)!, "key.pem");
        using var pem = X509Certificate2.CreateFromPemFile(path, File.Exists(key) ? key : null);
        // A PEM key is ephemeral; a PKCS#12 round trip gives the TLS stack a key it can always use.
        return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);
    }

    class Accounts(State st) : UserAuthenticator
    {
        public override Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token)
        {
            lock (st.Gate)
                return Task.FromResult(st.Objects("smtpAccounts").Any(a => J.Text(a["user"]) == user && J.Text(a["password"]) == password));
        }
    }

    class Folder(string dir) : MessageStore
    {
        int count;

        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer, CancellationToken token)
        {
            var name = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref count):D4}.eml";
            await File.WriteAllBytesAsync(Path.Combine(dir, name), buffer.ToArray(), token);
            return SmtpResponse.Ok;
        }
    }
}
