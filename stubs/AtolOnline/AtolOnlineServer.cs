// Stand-in for the ATOL Online cloud cash-register service (not reachable from here). It serves
// getToken, sell, sell_refund and report of protocols v4 and v5 on a loopback port, checks each
// receipt, keeps the ones it accepts in memory and writes each request and its answer to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AtolOnline
{
    public class StoredReceipt
    {
        public string Uuid;
        public string Operation;
        public string Version;
        public JObject Document;
        public DateTime Registered;
        public long FiscalDocumentNumber;
    }

    public class AtolOnlineServer : IDisposable
    {
        public const string FnNumber = "9999078900004312";
        public const string FnsSite = "www.nalog.gov.ru";

        private readonly HttpListener listener = new HttpListener();
        private readonly string login;
        private readonly string password;
        private readonly string groupCode;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private long documentNumber;

        public AtolOnlineServer(int port, string login, string password, string groupCode)
        {
            this.login = login;
            this.password = password;
            this.groupCode = groupCode;
            BaseUrl = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }

        /// <summary>
        /// The receipts accepted, by uuid.
        /// </summary>
        public Dictionary<string, StoredReceipt> Receipts { get; } = new Dictionary<string, StoredReceipt>();

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                Console.WriteLine($"ATOL <- {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {body}");

                int status;
                JObject answer;
                lock (Receipts)
                    (status, answer) = Answer(context.Request, body);
                var text = answer.ToString(Formatting.None);
                Console.WriteLine($"ATOL -> {status} {text}");

                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // Paths: /possystem/{v4|v5}/getToken, /possystem/{v4|v5}/{group}/{sell|sell_refund|report/<uuid>}.
        private (int, JObject) Answer(HttpListenerRequest request, string body)
        {
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            if (path.Length < 3 || path[0] != "possystem" || (path[1] != "v4" && path[1] != "v5"))
                return Error(404, 1, "Неизвестный адрес");

            if (path.Length == 3 && path[2] == "getToken")
            {
                var credentials = Parse(body);
                if ((string)credentials?["login"] != login || (string)credentials?["pass"] != password)
                    return Error(401, 10, "Неверный логин или пароль");

                var token = Guid.NewGuid().ToString("N");
                // Tokens are kept for the life of the process and never expire here, while ATOL
                // Online's tokens stop being valid after 24 hours.
                tokens.Add(token);
                return (200, new JObject { ["error"] = null, ["token"] = token, ["timestamp"] = Now() });
            }

            var sentToken = request.Headers["Token"];
            if (sentToken == null || !tokens.Contains(sentToken))
                return Error(401, 11, "Передан некорректный токен");
            if (path[2] != groupCode)
                return Error(400, 20, $"Передан некорректный код группы {path[2]}");

            if (path.Length == 4 && (path[3] == "sell" || path[3] == "sell_refund") && request.HttpMethod == "POST")
                return Register(path[1], path[3], Parse(body));
            if (path.Length == 5 && path[3] == "report")
                return Report(path[4]);

            return Error(404, 1, "Неизвестная операция");
        }

        private (int, JObject) Register(string version, string operation, JObject document)
        {
            var receipt = document?["receipt"];
            var items = receipt?["items"] as JArray;
            var externalId = (string)document?["external_id"];
            string failure = null;
            if (string.IsNullOrEmpty(externalId))
                failure = "не передан external_id";
            else if (items == null || items.Count == 0)
                failure = "в чеке нет позиций";
            else if ((decimal?)receipt["total"] != items.Sum(item => (decimal?)item["sum"] ?? 0m))
                failure = "итог чека не равен сумме позиций";
            else if (string.IsNullOrEmpty((string)receipt["company"]?["inn"]))
                failure = "не указан ИНН организации";
            else if (string.IsNullOrEmpty((string)receipt["company"]?["email"]))
                failure = "не указан email организации";
            if (failure != null)
                return Error(400, 32, "Ошибка валидации чека: " + failure);

            if (Receipts.Values.Any(r => (string)r.Document["external_id"] == externalId))
                return Error(409, 33, $"В системе существует чек с external_id : {externalId}");

            var stored = new StoredReceipt
            {
                Uuid = Guid.NewGuid().ToString(),
                Operation = operation,
                Version = version,
                Document = document,
                Registered = DateTime.Now,
                FiscalDocumentNumber = ++documentNumber
            };
            Receipts[stored.Uuid] = stored;
            // The registration is answered with status wait, and Report below answers done at
            // once; ATOL Online keeps answering wait until the receipt has been processed.
            return (200, new JObject { ["uuid"] = stored.Uuid, ["status"] = "wait", ["error"] = null, ["timestamp"] = Now() });
        }

        // The fiscal data is worked out from the stored receipt: its total and time, this stand-in's
        // FN number, the receipt's document number and a fiscal attribute derived from all of them.
        private (int, JObject) Report(string uuid)
        {
            if (!Receipts.TryGetValue(uuid, out var stored))
                return Error(400, 34, $"Не найден чек с uuid {uuid}");

            var total = (decimal)stored.Document["receipt"]["total"];
            var sum = total.ToString("0.00", CultureInfo.InvariantCulture);
            var time = stored.Registered;
            string fp;
            using (var sha = SHA256.Create())
            {
                // The fiscal attribute here is a number taken from a hash of these values, not one
                // a fiscal drive signs, so it matches no real receipt.
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes($"{FnNumber}|{stored.FiscalDocumentNumber}|{sum}|{time:yyyyMMddHHmmss}"));
                fp = BitConverter.ToUInt32(hash, 0).ToString(CultureInfo.InvariantCulture);
            }

            var kind = stored.Operation == "sell" ? 1 : 2;
            var payload = new JObject
            {
                ["total"] = total,
                ["fns_site"] = FnsSite,
                ["fn_number"] = FnNumber,
                ["receipt_datetime"] = time.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                ["fiscal_document_number"] = stored.FiscalDocumentNumber,
                ["fiscal_document_attribute"] = long.Parse(fp),
                ["ofd_receipt_url"] = $"https://ofd.example/receipt?t={time:yyyyMMdd'T'HHmm}&s={sum}&fn={FnNumber}&i={stored.FiscalDocumentNumber}&fp={fp}&n={kind}"
            };
            return (200, new JObject { ["uuid"] = uuid, ["status"] = "done", ["error"] = null, ["payload"] = payload, ["timestamp"] = Now() });
        }

        private static (int, JObject) Error(int status, int code, string text) =>
            (status, new JObject
            {
                ["error"] = new JObject { ["error_id"] = Guid.NewGuid().ToString(), ["code"] = code, ["text"] = text, ["type"] = "system" },
                ["status"] = "fail",
                ["timestamp"] = Now()
            });

        private static JObject Parse(string body)
        {
            try
            {
                return JObject.Parse(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Now() => DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    }
}
