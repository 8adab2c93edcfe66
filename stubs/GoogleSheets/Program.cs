// Stands in for the Google Sheets service (the REST requests BGGoogleSheetService sends, in the shape of Sheets API v4), the .xlsx export of a spreadsheet, and its OAuth sign-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;
using NPOI.XSSF.UserModel;

namespace GoogleSheets
{
    /// <summary>
    /// Start: dotnet run --project stubs/GoogleSheets -- DATA_FOLDER [PORT]
    ///   (or the built GoogleSheets.dll). Without PORT a free one is taken. The first line printed is
    ///   "Listening on http://127.0.0.1:PORT/"; point the runtime at it with the environment variable
    ///   BG_GOOGLE_SHEETS_URL=http://127.0.0.1:PORT . The program runs until its standard input closes (or it is killed).
    ///
    /// Data folder:
    ///   SPREADSHEET_ID.json   one spreadsheet: {"properties":{"title":"Name","locale":"en_US"},
    ///                         "sheets":[{"properties":{"sheetId":1,"title":"Sheet1"},"values":[["a","b"],[1,true]]}]}
    ///                         (create the file to make a spreadsheet; a missing one answers 404)
    ///   tokens.json           access and refresh tokens handed out (written by the program)
    ///
    /// Sign-in (any client id, code or refresh token is accepted):
    ///   GET  /auth?redirect_uri=URI&amp;...       http(s) redirect URI: 302 to URI?code=CODE; otherwise a page showing CODE
    ///   POST /token  (form) grant_type=authorization_code (code) | refresh_token (refresh_token) |
    ///                urn:ietf:params:oauth:grant-type:jwt-bearer (assertion)
    ///                -> {"access_token","refresh_token","expires_in","token_type":"Bearer"}
    /// Sheets (auth: "Authorization: Bearer TOKEN" with a handed-out token, or "?key=ANY" for reading only):
    ///   GET  /v4/spreadsheets/ID                                  properties and sheets' properties
    ///   GET  /v4/spreadsheets/ID/values/RANGE                     {"range","majorDimension":"ROWS","values"}
    ///   GET  /v4/spreadsheets/ID/values:batchGet?ranges=R&amp;ranges=R2  {"spreadsheetId","valueRanges":[...]}
    ///   PUT  /v4/spreadsheets/ID/values/RANGE                     body {"values"}: cells from RANGE's first cell
    ///   POST /v4/spreadsheets/ID/values/RANGE:append              body {"values"}: rows after the last one
    ///   POST /v4/spreadsheets/ID/values/RANGE:clear               cells of RANGE emptied
    ///   POST /v4/spreadsheets/ID/values:batchUpdate               body {"data":[{"range","values"}]}
    ///   POST /v4/spreadsheets/ID:batchUpdate                      body {"requests":[{"addSheet":{"properties":{"title"}}}]}
    ///   GET  /spreadsheets/d/ID/export                            the sheets as an .xlsx file (no auth, as a link-shared spreadsheet)
    ///   GET  /spreadsheets/d/ID/gviz/tq?tqx=out:csv&amp;sheet=NAME     one sheet's values as CSV, each cell quoted (Visualization API; no auth)
    /// RANGE: 'Sheet name' or Sheet, optionally !A1 or !A1:C9. valueRenderOption=FORMATTED_VALUE (default) gives cells as
    /// text, UNFORMATTED_VALUE as stored. Errors: {"error":{"code","message","status"}}.
    /// </summary>
    public static class Program
    {
        private static string folder;
        private static readonly object Lock = new object();

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: GoogleSheets DATA_FOLDER [PORT]");
                return 2;
            }

            folder = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(folder);
            StandIns.LocalServer.Serve(StandIns.LocalServer.Listen(args.Length > 1 ? int.Parse(args[1]) : 0, out _), Handle);
            return 0;
        }

        private class HttpError : Exception
        {
            public readonly int Code;
            public readonly string Status;

            public HttpError(int code, string status, string message) : base(message)
            {
                Code = code;
                Status = status;
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                var path = request.Url.AbsolutePath;
                var query = HttpUtility.ParseQueryString(request.Url.Query);
                Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
                JsonNode result;
                lock (Lock)
                {
                    if (path == "/auth") result = Auth(query, response);
                    else if (path == "/token") result = Token(HttpUtility.ParseQueryString(body));
                    else if (path.StartsWith("/spreadsheets/d/") && path.EndsWith("/export")) result = Export(response, Uri.UnescapeDataString(path.Substring(16, path.Length - 23)));
                    else if (path.StartsWith("/spreadsheets/d/") && path.EndsWith("/gviz/tq")) result = Csv(response, Uri.UnescapeDataString(path.Substring(16, path.Length - 24)), query["sheet"]);
                    else if (path.StartsWith("/v4/spreadsheets/")) result = Sheets(request, query, Uri.UnescapeDataString(path.Substring("/v4/spreadsheets/".Length)), body);
                    else throw new HttpError(404, "NOT_FOUND", "Unknown address " + path);
                }

                if (result != null) Write(response, 200, "application/json", result.ToJsonString());
            }
            catch (HttpError e)
            {
                Write(response, e.Code, "application/json", new JsonObject
                {
                    ["error"] = new JsonObject { ["code"] = e.Code, ["message"] = e.Message, ["status"] = e.Status }
                }.ToJsonString());
            }
            catch (Exception e)
            {
                Write(response, 400, "application/json", new JsonObject
                {
                    ["error"] = new JsonObject { ["code"] = 400, ["message"] = e.Message, ["status"] = "INVALID_ARGUMENT" }
                }.ToJsonString());
            }
        }

        private static void Write(HttpListenerResponse response, int code, string type, string text) => Write(response, code, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));

        private static void Write(HttpListenerResponse response, int code, string type, byte[] bytes)
        {
            try
            {
                response.StatusCode = code;
                response.ContentType = type;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // client went away
            }
        }

        //================================================================================================
        //                                              Sign-in
        //================================================================================================
        private static string TokensFile => Path.Combine(folder, "tokens.json");

        private static JsonObject Tokens()
        {
            if (!File.Exists(TokensFile)) return new JsonObject { ["access"] = new JsonArray(), ["refresh"] = new JsonArray() };
            return (JsonObject) JsonNode.Parse(File.ReadAllText(TokensFile));
        }

        private static bool HasToken(string kind, string token)
        {
            foreach (var item in (JsonArray) Tokens()[kind])
                if ((string) item == token)
                    return true;
            return false;
        }

        private static JsonNode Auth(System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response)
        {
            var code = "code-" + Guid.NewGuid().ToString("N");
            var redirect = query["redirect_uri"];
            // Any client id, scope and redirect URI are accepted here, and no consent step is
            // shown. Google instead checks that the redirect URI is one registered for the client.
            if (!string.IsNullOrEmpty(redirect) && (redirect.StartsWith("http://") || redirect.StartsWith("https://")))
            {
                var state = query["state"];
                response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code) + (state == null ? "" : "&state=" + Uri.EscapeDataString(state)));
                response.Close();
                return null;
            }

            Write(response, 200, "text/html", "<html><body>Copy this code to your application: <b id=\"code\">" + code + "</b></body></html>");
            return null;
        }

        private static JsonNode Token(System.Collections.Specialized.NameValueCollection form)
        {
            var grant = form["grant_type"];
            var tokens = Tokens();
            string refresh;
            switch (grant)
            {
                case "authorization_code":
                    // The code is only checked for being non-empty, so any text works and can be
                    // used again. Google exchanges only codes it issued, and each one once. Its
                    // token errors are flat OAuth objects ({"error","error_description"}), not the
                    // nested error object that Handle writes here.
                    if (string.IsNullOrEmpty(form["code"])) throw new HttpError(400, "invalid_grant", "code is missing");
                    refresh = "refresh-" + Guid.NewGuid().ToString("N");
                    ((JsonArray) tokens["refresh"]).Add(refresh);
                    break;
                case "refresh_token":
                    // Any non-empty refresh token is accepted, even one never listed in
                    // tokens.json. Google rejects unknown or revoked refresh tokens with
                    // invalid_grant.
                    refresh = form["refresh_token"];
                    if (string.IsNullOrEmpty(refresh)) throw new HttpError(400, "invalid_grant", "refresh_token is missing");
                    break;
                case "urn:ietf:params:oauth:grant-type:jwt-bearer":
                    // The assertion is not decoded or verified. Google requires a JWT signed with
                    // a service account's key.
                    if (string.IsNullOrEmpty(form["assertion"])) throw new HttpError(400, "invalid_grant", "assertion is missing");
                    refresh = null;
                    break;
                default:
                    throw new HttpError(400, "unsupported_grant_type", "grant_type " + grant + " is not supported");
            }

            var access = "access-" + Guid.NewGuid().ToString("N");
            ((JsonArray) tokens["access"]).Add(access);
            File.WriteAllText(TokensFile, tokens.ToJsonString());
            // expires_in is always 3600, but HasToken never looks at a token's age, so handed-out
            // access tokens keep working for good. Google's access tokens stop working once they
            // expire.
            var result = new JsonObject { ["access_token"] = access, ["expires_in"] = 3600, ["token_type"] = "Bearer" };
            if (refresh != null) result["refresh_token"] = refresh;
            return result;
        }

        //================================================================================================
        //                                              Sheets
        //================================================================================================
        private static JsonNode Sheets(HttpListenerRequest request, System.Collections.Specialized.NameValueCollection query, string rest, string body)
        {
            //access
            var write = request.HttpMethod != "GET";
            var authorization = request.Headers["Authorization"];
            if (authorization != null && authorization.StartsWith("Bearer "))
            {
                if (!HasToken("access", authorization.Substring("Bearer ".Length))) throw new HttpError(401, "UNAUTHENTICATED", "Request had invalid authentication credentials.");
            }
            else if (!string.IsNullOrEmpty(query["key"]))
            {
                if (write) throw new HttpError(403, "PERMISSION_DENIED", "The caller does not have permission (API keys can only read)");
            }
            else throw new HttpError(401, "UNAUTHENTICATED", "The request is missing a valid API key or access token.");

            //spreadsheet
            string id, operation = null;
            var slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                id = rest.Substring(0, slash);
                operation = rest.Substring(slash + 1);
            }
            else if (rest.EndsWith(":batchUpdate"))
            {
                id = rest.Substring(0, rest.Length - ":batchUpdate".Length);
                operation = ":batchUpdate";
            }
            else id = rest;

            var file = Path.Combine(folder, Path.GetFileName(id) + ".json");
            var spreadsheet = Spreadsheet(id);
            var formatted = !string.Equals(query["valueRenderOption"], "UNFORMATTED_VALUE");
            var body2 = string.IsNullOrEmpty(body) ? new JsonObject() : JsonNode.Parse(body);

            JsonNode result;
            if (operation == null)
            {
                result = new JsonObject
                {
                    ["spreadsheetId"] = id,
                    ["properties"] = spreadsheet["properties"]?.DeepClone() ?? new JsonObject(),
                    ["sheets"] = SheetsProperties(spreadsheet)
                };
                return result;
            }

            if (operation == ":batchUpdate")
            {
                var replies = new JsonArray();
                foreach (var item in (JsonArray) body2["requests"])
                {
                    var add = item?["addSheet"];
                    // Only addSheet is handled, and any other request fails the whole batch.
                    // Google's batchUpdate supports many request kinds.
                    if (add == null) throw new HttpError(400, "INVALID_ARGUMENT", "Only addSheet requests are supported");
                    var title = (string) add["properties"]?["title"];
                    if (string.IsNullOrEmpty(title)) throw new HttpError(400, "INVALID_ARGUMENT", "Sheet title is empty");
                    if (FindSheet(spreadsheet, title) != null) throw new HttpError(400, "INVALID_ARGUMENT", "A sheet with the name \"" + title + "\" already exists.");
                    // The sheetId is the sheet count plus one, and any sheetId given in the
                    // request is ignored. Google honours a given unique id or picks its own.
                    var properties = new JsonObject { ["sheetId"] = ((JsonArray) spreadsheet["sheets"]).Count + 1, ["title"] = title };
                    ((JsonArray) spreadsheet["sheets"]).Add(new JsonObject { ["properties"] = properties, ["values"] = new JsonArray() });
                    replies.Add(new JsonObject { ["addSheet"] = new JsonObject { ["properties"] = properties.DeepClone() } });
                }

                Save(file, spreadsheet);
                return new JsonObject { ["spreadsheetId"] = id, ["replies"] = replies };
            }

            if (operation == "values:batchGet")
            {
                var ranges = new JsonArray();
                foreach (var range in query.GetValues("ranges") ?? new string[0]) ranges.Add(Get(spreadsheet, range, formatted));
                return new JsonObject { ["spreadsheetId"] = id, ["valueRanges"] = ranges };
            }

            if (operation == "values:batchUpdate")
            {
                var updated = 0;
                foreach (var item in (JsonArray) body2["data"]) updated += Update(spreadsheet, (string) item["range"], (JsonArray) item["values"]);
                Save(file, spreadsheet);
                return new JsonObject { ["spreadsheetId"] = id, ["totalUpdatedCells"] = updated };
            }

            if (!operation.StartsWith("values/")) throw new HttpError(404, "NOT_FOUND", "Unknown operation " + operation);
            var rangeText = operation.Substring("values/".Length);
            if (rangeText.EndsWith(":clear"))
            {
                rangeText = rangeText.Substring(0, rangeText.Length - ":clear".Length);
                Clear(spreadsheet, rangeText);
                Save(file, spreadsheet);
                return new JsonObject { ["spreadsheetId"] = id, ["clearedRange"] = rangeText };
            }

            if (rangeText.EndsWith(":append"))
            {
                rangeText = rangeText.Substring(0, rangeText.Length - ":append".Length);
                var parsed = Parse(spreadsheet, rangeText);
                var rows = Rows(parsed.sheet);
                var last = rows.Count;
                while (last > 0 && IsEmptyRow(rows[last - 1])) last--;
                // The request's row and any valueInputOption are ignored: rows go after the
                // sheet's last non-empty row, from the range's column, and are stored exactly as
                // sent. Google requires valueInputOption and, with USER_ENTERED, parses text such
                // as numbers and formulas.
                var updated = Put(parsed.sheet, last, parsed.column, (JsonArray) body2["values"]);
                Save(file, spreadsheet);
                return new JsonObject { ["spreadsheetId"] = id, ["updates"] = new JsonObject { ["updatedCells"] = updated } };
            }

            if (request.HttpMethod == "GET") return Get(spreadsheet, rangeText, formatted);
            if (request.HttpMethod == "PUT")
            {
                // Only the range's first cell is used, so values reaching past the range's end are
                // still written, and valueInputOption is not read. Google requires
                // valueInputOption here and rejects data that does not fit the range.
                var updated = Update(spreadsheet, rangeText, (JsonArray) body2["values"]);
                Save(file, spreadsheet);
                // updatedRange echoes the requested text, and no updatedRows or updatedColumns are
                // given. Google returns the written range in resolved A1 form with the sheet name.
                return new JsonObject { ["spreadsheetId"] = id, ["updatedRange"] = rangeText, ["updatedCells"] = updated };
            }

            throw new HttpError(405, "INVALID_ARGUMENT", request.HttpMethod + " is not supported for " + operation);
        }

        /// <summary>
        /// The spreadsheet's sheets as an .xlsx file built from its values: numbers and booleans as such, the rest as text
        /// </summary>
        private static JsonNode Export(HttpListenerResponse response, string id)
        {
            var workbook = new XSSFWorkbook();
            foreach (var sheet in (Spreadsheet(id)["sheets"] as JsonArray) ?? new JsonArray())
            {
                var target = workbook.CreateSheet((string) sheet["properties"]?["title"]);
                var rows = Rows((JsonObject) sheet);
                for (var r = 0; r < rows.Count; r++)
                {
                    var row = target.CreateRow(r);
                    if (!(rows[r] is JsonArray cells)) continue;
                    for (var c = 0; c < cells.Count; c++)
                    {
                        var kind = cells[c]?.GetValueKind();
                        if (kind == JsonValueKind.Number) row.CreateCell(c).SetCellValue(cells[c].GetValue<double>());
                        else if (kind == JsonValueKind.True || kind == JsonValueKind.False) row.CreateCell(c).SetCellValue(cells[c].GetValue<bool>());
                        else row.CreateCell(c).SetCellValue((string) Formatted(cells[c]));
                    }
                }
            }

            using (var stream = new MemoryStream())
            {
                workbook.Write(stream, true);
                Write(response, 200, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", stream.ToArray());
            }

            return null;
        }

        /// <summary>
        /// One sheet's formatted values as CSV, each cell quoted
        /// </summary>
        private static JsonNode Csv(HttpListenerResponse response, string id, string title)
        {
            var sheet = FindSheet(Spreadsheet(id), title) ?? throw new HttpError(400, "INVALID_ARGUMENT", "Invalid sheet " + title);
            var csv = new StringBuilder();
            foreach (var row in Rows(sheet))
                csv.Append(string.Join(",", ((row as JsonArray) ?? new JsonArray()).Select(cell => "\"" + ((string) Formatted(cell)).Replace("\"", "\"\"") + "\""))).Append('\n');
            Write(response, 200, "text/csv", csv.ToString());
            return null;
        }

        private static JsonObject Spreadsheet(string id)
        {
            var file = Path.Combine(folder, Path.GetFileName(id) + ".json");
            if (!File.Exists(file)) throw new HttpError(404, "NOT_FOUND", "Requested entity was not found.");
            var spreadsheet = (JsonObject) JsonNode.Parse(File.ReadAllText(file));
            if (!(spreadsheet["sheets"] is JsonArray)) spreadsheet["sheets"] = new JsonArray();
            return spreadsheet;
        }

        private static void Save(string file, JsonObject spreadsheet) => File.WriteAllText(file, spreadsheet.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        private static JsonArray SheetsProperties(JsonObject spreadsheet)
        {
            var result = new JsonArray();
            foreach (var sheet in (JsonArray) spreadsheet["sheets"]) result.Add(new JsonObject { ["properties"] = sheet["properties"]?.DeepClone() });
            return result;
        }

        private static JsonObject FindSheet(JsonObject spreadsheet, string title)
        {
            foreach (var sheet in (JsonArray) spreadsheet["sheets"])
                if ((string) sheet["properties"]?["title"] == title)
                    return (JsonObject) sheet;
            return null;
        }

        private static JsonArray Rows(JsonObject sheet)
        {
            if (!(sheet["values"] is JsonArray rows))
            {
                rows = new JsonArray();
                sheet["values"] = rows;
            }

            return rows;
        }

        private static bool IsEmptyRow(JsonNode row)
        {
            if (!(row is JsonArray cells)) return true;
            foreach (var cell in cells)
                if (cell != null && !(cell.GetValueKind() == JsonValueKind.String && (string) cell == ""))
                    return false;
            return true;
        }

        private class ParsedRange
        {
            public JsonObject sheet;
            public string title;
            public int row, column, lastRow = int.MaxValue, lastColumn = int.MaxValue;
        }

        /// <summary>
        /// 'Sheet name'!A1:C9 (quotes and cells optional)
        /// </summary>
        private static ParsedRange Parse(JsonObject spreadsheet, string range)
        {
            var result = new ParsedRange();
            string cells = null;
            if (range.StartsWith("'"))
            {
                var end = 1;
                var title = new StringBuilder();
                while (end < range.Length)
                {
                    if (range[end] == '\'')
                    {
                        if (end + 1 < range.Length && range[end + 1] == '\'')
                        {
                            title.Append('\'');
                            end += 2;
                            continue;
                        }

                        break;
                    }

                    title.Append(range[end]);
                    end++;
                }

                result.title = title.ToString();
                if (end + 1 < range.Length && range[end + 1] == '!') cells = range.Substring(end + 2);
            }
            else
            {
                var bang = range.IndexOf('!');
                result.title = bang < 0 ? range : range.Substring(0, bang);
                if (bang >= 0) cells = range.Substring(bang + 1);
            }

            result.sheet = FindSheet(spreadsheet, result.title);
            if (result.sheet == null) throw new HttpError(400, "INVALID_ARGUMENT", "Unable to parse range: " + range);
            if (!string.IsNullOrEmpty(cells))
            {
                var parts = cells.Split(':');
                Cell(parts[0], out result.row, out result.column);
                if (parts.Length > 1) Cell(parts[1], out result.lastRow, out result.lastColumn);
            }

            return result;
        }

        private static void Cell(string text, out int row, out int column)
        {
            column = 0;
            var i = 0;
            var hasColumn = false;
            while (i < text.Length && char.IsLetter(text[i]))
            {
                column = column * 26 + (char.ToUpperInvariant(text[i]) - 'A' + 1);
                i++;
                hasColumn = true;
            }

            column = hasColumn ? column - 1 : 0;
            row = i < text.Length ? int.Parse(text.Substring(i)) - 1 : 0;
        }

        private static JsonObject Get(JsonObject spreadsheet, string range, bool formatted)
        {
            var parsed = Parse(spreadsheet, range);
            var rows = Rows(parsed.sheet);
            var values = new JsonArray();
            for (var r = parsed.row; r < rows.Count && r <= parsed.lastRow; r++)
            {
                var row = new JsonArray();
                if (rows[r] is JsonArray cells)
                    for (var c = parsed.column; c < cells.Count && c <= parsed.lastColumn; c++)
                        row.Add(formatted ? Formatted(cells[c]) : cells[c]?.DeepClone());
                while (row.Count > 0 && (row[row.Count - 1] == null || (row[row.Count - 1].GetValueKind() == JsonValueKind.String && (string) row[row.Count - 1] == ""))) row.RemoveAt(row.Count - 1);
                values.Add(row);
            }

            while (values.Count > 0 && ((JsonArray) values[values.Count - 1]).Count == 0) values.RemoveAt(values.Count - 1);
            // The range is returned as the caller wrote it. Google returns it resolved, with the
            // sheet name and explicit cells.
            var result = new JsonObject { ["range"] = range, ["majorDimension"] = "ROWS" };
            if (values.Count > 0) result["values"] = values;
            return result;
        }

        private static JsonNode Formatted(JsonNode cell)
        {
            if (cell == null) return "";
            switch (cell.GetValueKind())
            {
                case JsonValueKind.True: return "TRUE";
                case JsonValueKind.False: return "FALSE";
                // Numbers are formatted with the invariant culture and the double's default text,
                // so 3 gives "3" and 0.5 gives "0.5". Google's FORMATTED_VALUE instead applies
                // each cell's number format and the spreadsheet's locale.
                case JsonValueKind.Number: return cell.GetValue<double>().ToString(System.Globalization.CultureInfo.InvariantCulture);
                default: return cell.DeepClone();
            }
        }

        private static int Update(JsonObject spreadsheet, string range, JsonArray values)
        {
            var parsed = Parse(spreadsheet, range);
            return Put(parsed.sheet, parsed.row, parsed.column, values);
        }

        private static int Put(JsonObject sheet, int startRow, int startColumn, JsonArray values)
        {
            var rows = Rows(sheet);
            var count = 0;
            if (values == null) return 0;
            for (var r = 0; r < values.Count; r++)
            {
                while (rows.Count <= startRow + r) rows.Add(new JsonArray());
                if (!(rows[startRow + r] is JsonArray cells))
                {
                    cells = new JsonArray();
                    rows[startRow + r] = cells;
                }

                if (!(values[r] is JsonArray source)) continue;
                for (var c = 0; c < source.Count; c++)
                {
                    while (cells.Count <= startColumn + c) cells.Add("");
                    cells[startColumn + c] = source[c]?.DeepClone() ?? "";
                    count++;
                }
            }

            return count;
        }

        private static void Clear(JsonObject spreadsheet, string range)
        {
            var parsed = Parse(spreadsheet, range);
            var rows = Rows(parsed.sheet);
            for (var r = parsed.row; r < rows.Count && r <= parsed.lastRow; r++)
            {
                if (!(rows[r] is JsonArray cells)) continue;
                for (var c = parsed.column; c < cells.Count && c <= parsed.lastColumn; c++) cells[c] = "";
            }

            //drop emptied trailing rows
            while (rows.Count > 0 && IsEmptyRow(rows[rows.Count - 1])) rows.RemoveAt(rows.Count - 1);
        }
    }
}
