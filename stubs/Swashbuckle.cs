// Stand-in for Swashbuckle.Core (not served here): EnableSwagger / EnableSwaggerUi on an
// HttpConfiguration. It serves a Swagger 2.0 JSON document at swagger/docs/{apiVersion}, built from
// Web API's ApiExplorer plus the XML documentation file, and a small self-contained HTML page at
// swagger/ui/index that lists the operations. Own small code, written from the portal's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public static class SwaggerHttpConfigurationExtensions
    {
        /// <summary>Registers the route swagger/docs/{apiVersion} answering the Swagger 2.0 document.</summary>
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, Action<SwaggerDocsConfig> configure)
        {
            var docsConfig = new SwaggerDocsConfig();
            if (configure != null) configure(docsConfig);
            var generator = new SwaggerGenerator(config, docsConfig);
            config.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerDocsHandler(generator));
            return new SwaggerEnabledConfiguration(config, docsConfig);
        }
    }

    public class SwaggerDocsConfig
    {
        internal string Version = "v1";
        internal string Title = "API";
        internal readonly List<string> XmlCommentsPaths = new List<string>();

        /// <summary>
        /// SingleApiVersion is the only versioning option in this stub; Swashbuckle also offers
        /// MultipleApiVersions.
        /// </summary>
        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        /// <summary>Backslashes are turned into '/' so Windows-style paths work on Linux; a missing file is ignored.</summary>
        public void IncludeXmlComments(string path)
        {
            if (!string.IsNullOrEmpty(path)) XmlCommentsPaths.Add(path.Replace('\\', '/'));
        }
    }

    /// <summary>
    /// Empty in this stub, so the EnableSwaggerUi callback has nothing to set. Swashbuckle's
    /// SwaggerUiConfig has options such as DocExpansion, InjectStylesheet and InjectJavaScript.
    /// </summary>
    public class SwaggerUiConfig { }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, SwaggerDocsConfig docsConfig)
        {
            _config = config;
            _docsConfig = docsConfig;
        }

        /// <summary>Registers the route swagger/ui/index answering an HTML page that lists the operations.</summary>
        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            var uiConfig = new SwaggerUiConfig();
            if (configure != null) configure(uiConfig);
            // Only this fixed URL serves a hand-written list of operations. Swashbuckle maps
            // swagger/ui/{*assetPath} and serves the swagger-ui assets, which include calling
            // operations from the page.
            _config.Routes.MapHttpRoute("swagger_ui", "swagger/ui/index", null, null, new SwaggerUiHandler(_docsConfig));
        }
    }

    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly SwaggerGenerator _generator;

        public SwaggerDocsHandler(SwaggerGenerator generator) { _generator = generator; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var routeData = request.GetRouteData();
            object version;
            routeData.Values.TryGetValue("apiVersion", out version);
            JObject doc = _generator.Generate(request, Convert.ToString(version));
            var response = doc == null
                ? request.CreateResponse(HttpStatusCode.NotFound)
                : new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(doc.ToString(Formatting.Indented), Encoding.UTF8, "application/json")
                };
            return Task.FromResult(response);
        }
    }

    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _docsConfig;

        public SwaggerUiHandler(SwaggerDocsConfig docsConfig) { _docsConfig = docsConfig; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string root = (request.GetRequestContext()?.VirtualPathRoot ?? "/").TrimEnd('/');
            string docsUrl = root + "/swagger/docs/" + Uri.EscapeDataString(_docsConfig.Version);
            string html = Page.Replace("{{TITLE}}", WebUtility.HtmlEncode(_docsConfig.Title))
                              .Replace("{{DOCS_URL}}", JsonConvert.ToString(docsUrl));
            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(html, Encoding.UTF8, "text/html")
            };
            return Task.FromResult(response);
        }

        private const string Page = @"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><title>{{TITLE}}</title>
<style>
body{font-family:sans-serif;margin:2em;color:#222}
.op{border:1px solid #ccc;border-radius:4px;margin:.6em 0;padding:.5em}
.m{display:inline-block;min-width:4.5em;font-weight:bold;text-transform:uppercase}
.get{color:#0a6}.post{color:#06c}.put{color:#c60}.delete{color:#c00}
.path{font-family:monospace}.sum{color:#555;margin-left:1em}
table{border-collapse:collapse;margin-top:.4em}td,th{border:1px solid #ddd;padding:2px 6px;font-size:.9em}
</style></head>
<body><h1>{{TITLE}}</h1><p id=""info"">Loading…</p><div id=""ops""></div>
<script>
(function () {
  var docsUrl = {{DOCS_URL}};
  function el(tag, cls, text) { var e = document.createElement(tag); if (cls) e.className = cls; if (text != null) e.textContent = text; return e; }
  var xhr = new XMLHttpRequest();
  xhr.open('GET', docsUrl);
  xhr.onload = function () {
    var info = document.getElementById('info');
    if (xhr.status !== 200) { info.textContent = 'Could not load ' + docsUrl + ' (' + xhr.status + ')'; return; }
    var doc = JSON.parse(xhr.responseText);
    info.textContent = doc.info.title + ' ' + doc.info.version + ' \u2014 ' + docsUrl;
    var ops = document.getElementById('ops');
    Object.keys(doc.paths).sort().forEach(function (path) {
      Object.keys(doc.paths[path]).forEach(function (method) {
        var op = doc.paths[path][method];
        var box = el('div', 'op');
        box.appendChild(el('span', 'm ' + method, method));
        box.appendChild(el('span', 'path', (doc.basePath || '').replace(/\/$/, '') + path));
        if (op.summary) box.appendChild(el('span', 'sum', op.summary));
        if (op.parameters && op.parameters.length) {
          var t = el('table'), h = el('tr');
          ['name', 'in', 'type', 'required', 'description'].forEach(function (c) { h.appendChild(el('th', null, c)); });
          t.appendChild(h);
          op.parameters.forEach(function (p) {
            var r = el('tr');
            [p.name, p['in'], p.type || (p.schema && (p.schema.type || 'object')), p.required ? 'yes' : 'no', p.description || '']
              .forEach(function (v) { r.appendChild(el('td', null, v)); });
            t.appendChild(r);
          });
          box.appendChild(t);
        }
        ops.appendChild(box);
      });
    });
  };
  xhr.onerror = function () { document.getElementById('info').textContent = 'Could not load ' + docsUrl; };
  xhr.send();
})();
</script></body></html>";
    }
}

namespace Swashbuckle.Swagger
{
    /// <summary>Builds the Swagger 2.0 document from the ApiExplorer's descriptions.</summary>
    public class SwaggerGenerator
    {
        private readonly HttpConfiguration _config;
        private readonly Application.SwaggerDocsConfig _docsConfig;
        private readonly Lazy<XmlComments> _comments;

        internal SwaggerGenerator(HttpConfiguration config, Application.SwaggerDocsConfig docsConfig)
        {
            _config = config;
            _docsConfig = docsConfig;
            _comments = new Lazy<XmlComments>(() => new XmlComments(docsConfig.XmlCommentsPaths));
        }

        /// <summary>Returns null when the version is not the configured one.</summary>
        public JObject Generate(HttpRequestMessage request, string apiVersion)
        {
            if (!string.Equals(apiVersion, _docsConfig.Version, StringComparison.OrdinalIgnoreCase)) return null;

            var paths = new JObject();
            foreach (ApiDescription api in _config.Services.GetApiExplorer().ApiDescriptions)
            {
                string path = "/" + (api.RelativePath ?? "").Split('?')[0].TrimStart('/');
                var pathItem = paths[path] as JObject;
                if (pathItem == null) paths[path] = pathItem = new JObject();
                string method = api.HttpMethod.Method.ToLowerInvariant();
                if (pathItem[method] == null) pathItem[method] = CreateOperation(api, path);
            }

            var doc = new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = _docsConfig.Version, ["title"] = _docsConfig.Title },
            };
            if (request != null && request.RequestUri != null && request.RequestUri.IsAbsoluteUri)
            {
                doc["host"] = request.RequestUri.Authority;
                doc["schemes"] = new JArray(request.RequestUri.Scheme);
            }
            doc["basePath"] = request?.GetRequestContext()?.VirtualPathRoot ?? "/";
            doc["paths"] = paths;
            return doc;
        }

        private JObject CreateOperation(ApiDescription api, string path)
        {
            var action = api.ActionDescriptor;
            MethodInfo method = (action as ReflectedHttpActionDescriptor)?.MethodInfo;
            XElement member = method == null ? null : _comments.Value.Find(method);

            var op = new JObject
            {
                ["tags"] = new JArray(action.ControllerDescriptor.ControllerName),
                ["operationId"] = action.ControllerDescriptor.ControllerName + "_" + action.ActionName,
            };
            string summary = XmlComments.Text(member?.Element("summary")) ?? api.Documentation;
            if (!string.IsNullOrEmpty(summary)) op["summary"] = summary;
            string remarks = XmlComments.Text(member?.Element("remarks"));
            if (!string.IsNullOrEmpty(remarks)) op["description"] = remarks;

            var parameters = new JArray();
            foreach (ApiParameterDescription p in api.ParameterDescriptions)
            {
                Type type = p.ParameterDescriptor?.ParameterType ?? typeof(string);
                string doc = XmlComments.Text(member?.Elements("param").FirstOrDefault(e => (string)e.Attribute("name") == p.Name)) ?? p.Documentation;
                bool inPath = path.IndexOf("{" + p.Name + "}", StringComparison.OrdinalIgnoreCase) >= 0;

                if (p.Source == ApiParameterSource.FromBody)
                {
                    parameters.Add(Parameter(p.Name, "body", true, doc, new JObject { ["schema"] = Schema(type, 0) }));
                }
                else if (inPath)
                {
                    parameters.Add(Parameter(p.Name, "path", true, doc, Schema(type, 0)));
                }
                else if (IsSimple(type))
                {
                    bool optional = p.ParameterDescriptor == null || p.ParameterDescriptor.IsOptional || Nullable.GetUnderlyingType(type) != null;
                    parameters.Add(Parameter(p.Name, "query", !optional, doc, Schema(type, 0)));
                }
                else
                {
                    // A complex type bound from the URI: each public property is a query parameter.
                    foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.CanWrite))
                        parameters.Add(Parameter(prop.Name, "query", false, null, Schema(prop.PropertyType, 1)));
                }
            }
            if (parameters.Count > 0) op["parameters"] = parameters;

            var responses = new JObject();
            Type returnType = api.ResponseDescription?.ResponseType ?? api.ResponseDescription?.DeclaredType;
            var ok = new JObject { ["description"] = XmlComments.Text(member?.Element("returns")) ?? "OK" };
            if (returnType != null && returnType != typeof(void) && !typeof(HttpResponseMessage).IsAssignableFrom(returnType)
                && !typeof(IHttpActionResult).IsAssignableFrom(returnType))
                ok["schema"] = Schema(returnType, 0);
            responses["200"] = ok;
            op["responses"] = responses;
            return op;
        }

        private static JObject Parameter(string name, string location, bool required, string description, JObject typeInfo)
        {
            var p = new JObject { ["name"] = name, ["in"] = location, ["required"] = required };
            if (!string.IsNullOrEmpty(description)) p["description"] = description;
            foreach (var prop in typeInfo.Properties()) p[prop.Name] = prop.Value.DeepClone();
            if (location != "body" && p["type"] == null) p["type"] = "string";
            return p;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Uri);
        }

        /// <summary>Swagger type of a CLR type; complex types get their properties, two levels deep.</summary>
        internal static JObject Schema(Type type, int depth)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(int) || type == typeof(short) || type == typeof(byte) || type == typeof(sbyte) || type == typeof(ushort))
                return new JObject { ["type"] = "integer", ["format"] = "int32" };
            if (type == typeof(long) || type == typeof(uint) || type == typeof(ulong))
                return new JObject { ["type"] = "integer", ["format"] = "int64" };
            if (type == typeof(float)) return new JObject { ["type"] = "number", ["format"] = "float" };
            if (type == typeof(double) || type == typeof(decimal)) return new JObject { ["type"] = "number", ["format"] = "double" };
            if (type == typeof(bool)) return new JObject { ["type"] = "boolean" };
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) return new JObject { ["type"] = "string", ["format"] = "date-time" };
            if (type == typeof(byte[])) return new JObject { ["type"] = "string", ["format"] = "byte" };
            if (type.IsEnum) return new JObject { ["type"] = "string", ["enum"] = new JArray(Enum.GetNames(type)) };
            if (IsSimple(type)) return new JObject { ["type"] = "string" };

            if (typeof(JToken).IsAssignableFrom(type) || type == typeof(object)) return new JObject { ["type"] = "object" };
            Type dictionary = FindGeneric(type, typeof(IDictionary<,>));
            if (dictionary != null)
                return new JObject { ["type"] = "object", ["additionalProperties"] = Schema(dictionary.GetGenericArguments()[1], depth + 1) };
            Type element = type.IsArray ? type.GetElementType() : FindGeneric(type, typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (element != null) return new JObject { ["type"] = "array", ["items"] = Schema(element, depth + 1) };
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>)) return Schema(type.GetGenericArguments()[0], depth);

            // Complex types are written inline here, and their properties stop at depth 2.
            // Swashbuckle instead puts complex types under the document's definitions section and
            // refers to them with $ref.
            var schema = new JObject { ["type"] = "object" };
            if (depth < 2)
            {
                var props = new JObject();
                foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (prop.GetIndexParameters().Length == 0) props[prop.Name] = Schema(prop.PropertyType, depth + 1);
                schema["properties"] = props;
            }
            return schema;
        }

        private static Type FindGeneric(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition) return type;
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }
    }

    /// <summary>Reads &lt;member&gt; entries of the compiler's XML documentation files.</summary>
    internal class XmlComments
    {
        private readonly Dictionary<string, XElement> _members = new Dictionary<string, XElement>();

        public XmlComments(IEnumerable<string> paths)
        {
            foreach (string path in paths)
            {
                if (!File.Exists(path)) continue;
                try
                {
                    foreach (XElement m in XDocument.Load(path).Descendants("member"))
                    {
                        string name = (string)m.Attribute("name");
                        if (name != null) _members[name] = m;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning("Swagger: XML comments in {0} not read: {1}", path, ex.Message);
                }
            }
        }

        public XElement Find(MethodInfo method)
        {
            string prefix = "M:" + TypeId(method.DeclaringType) + "." + method.Name;
            var ps = method.GetParameters();
            string id = ps.Length == 0 ? prefix : prefix + "(" + string.Join(",", ps.Select(p => TypeId(p.ParameterType))) + ")";
            XElement member;
            if (_members.TryGetValue(id, out member)) return member;
            // Fall back to the only overload of that name, if there is just one.
            var candidates = _members.Where(kv => kv.Key == prefix || kv.Key.StartsWith(prefix + "(", StringComparison.Ordinal)).ToList();
            return candidates.Count == 1 ? candidates[0].Value : null;
        }

        /// <summary>The documentation id of a type, e.g. System.Collections.Generic.List{System.String}.</summary>
        private static string TypeId(Type type)
        {
            if (type.IsByRef) return TypeId(type.GetElementType()) + "@";
            if (type.IsArray) return TypeId(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            if (type.IsGenericParameter) return (type.DeclaringMethod != null ? "``" : "`") + type.GenericParameterPosition;
            string outer = type.IsNested ? TypeId(type.DeclaringType) : type.Namespace;
            string name = type.Name;
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                int tick = name.IndexOf('`');
                if (tick >= 0) name = name.Substring(0, tick);
                // Only the arguments belonging to this (possibly nested) type itself.
                int inherited = type.IsNested ? type.DeclaringType.GetGenericArguments().Length : 0;
                var args = type.GetGenericArguments().Skip(inherited).ToArray();
                if (args.Length > 0) name += "{" + string.Join(",", args.Select(TypeId)) + "}";
            }
            return string.IsNullOrEmpty(outer) ? name : outer + "." + name;
        }

        /// <summary>Plain text of a comment element with whitespace collapsed; see/paramref become their names.</summary>
        public static string Text(XElement element)
        {
            if (element == null) return null;
            var sb = new StringBuilder();
            foreach (XNode node in element.Nodes())
            {
                if (node is XText) sb.Append(((XText)node).Value);
                else if (node is XElement)
                {
                    var e = (XElement)node;
                    string cref = (string)e.Attribute("cref");
                    string name = (string)e.Attribute("name") ?? (string)e.Attribute("langword");
                    if (!e.IsEmpty) sb.Append(Text(e));
                    else if (cref != null) sb.Append(cref.Substring(cref.LastIndexOf('.') + 1));
                    else if (name != null) sb.Append(name);
                }
            }
            string text = string.Join(" ", sb.ToString().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            return text.Length == 0 ? null : text;
        }
    }
}
