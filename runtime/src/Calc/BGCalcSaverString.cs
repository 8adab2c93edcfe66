/*
 * Turns a calc graph into a JSON string and back. BGCalcSaverString writes the graph variables,
 * then each unit with its position, its variables and the default values of its inputs, and
 * collects every link into one array while it walks the units. BGCalcLoaderString reads that same
 * shape in three passes: graph variables, then units (created from their type name under their
 * saved id), then links. Links are joined only between units that the same load created. Value
 * type codes are rebuilt from their number and config string, the database is fetched lazily, and
 * one change event is fired at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Saves a graph as a JSON string:
    /// {"vars":[{"id","name","code","config","public","value"}],
    ///  "units":[{"id","type","x","y","vars":[{"id","code","config","value"}],"defaults":[{"port","value"}]}],
    ///  "links":[{"from","fromPort","to","toPort"}]}.
    /// Links are kept from their single side: control outputs and value inputs.
    /// </summary>
    public class BGCalcSaverString
    {
        private readonly BGCalcGraph graph;

        public BGCalcSaverString(BGCalcGraph graph)
        {
            this.graph = graph ?? throw new BGException("Graph can not be null");
        }

        public string Save()
        {
            var root = new JSONObject();

            var vars = new JSONArray();
            var graphVars = graph.GetVars();
            if (graphVars != null)
                foreach (var variable in graphVars.Variables)
                {
                    var node = VarToJson(variable);
                    node["name"] = variable.Name;
                    node["public"] = new JSONBool(variable.IsPublic);
                    vars.Add(node);
                }

            root["vars"] = vars;

            var units = new JSONArray();
            var links = new JSONArray();
            foreach (var unit in graph.Units)
            {
                var node = new JSONObject();
                // The loader casts this id back to a byte and uses it as the key that links refer
                // to.
                node["id"] = new JSONNumber(unit.Id);
                // The loader resolves this full type name with BGUtil.GetType, so a unit whose
                // class cannot be found under this name is skipped on load.
                node["type"] = unit.GetType().FullName;
                node["x"] = new JSONNumber(unit.Position.x);
                node["y"] = new JSONNumber(unit.Position.y);

                // May return null; the "vars" key is written only when the unit has at least one
                // variable.
                var unitVars = unit.GetVars(false);
                if (unitVars != null && unitVars.Count > 0)
                {
                    var array = new JSONArray();
                    foreach (var variable in unitVars.Variables) array.Add(VarToJson(variable));
                    node["vars"] = array;
                }

                var defaults = new JSONArray();
                foreach (var input in unit.InValues)
                {
                    // HasDefaultValue is true only for inputs that support a default and hold a
                    // non-null one, so defaults that were never set are not written.
                    if (input.HasDefaultValue)
                    {
                        var value = new JSONObject();
                        value["port"] = input.Id;
                        value["value"] = input.TypeCode.ValueToString(input.DefaultValue);
                        defaults.Add(value);
                    }

                    // Each link joins exactly one single-link side (control output or value input)
                    // to the other side, so saving from the single sides writes every link once.
                    // For value links "from" is the input and "to" is the output.
                    AddLink(links, input, input.ConnectedPort);
                }

                if (defaults.Count > 0) node["defaults"] = defaults;

                foreach (var output in unit.OutControls) AddLink(links, output, output.ConnectedPort);

                units.Add(node);
            }

            root["units"] = units;
            root["links"] = links;
            return root.ToString();
        }

        /// <summary>
        /// Writes nothing when the port is not connected.
        /// </summary>
        private static void AddLink(JSONArray links, BGCalcPortI from, BGCalcPortI to)
        {
            if (to == null) return;
            var link = new JSONObject();
            link["from"] = new JSONNumber(((BGCalcUnitA) from.Unit).Id);
            link["fromPort"] = from.Id;
            link["to"] = new JSONNumber(((BGCalcUnitA) to.Unit).Id);
            link["toPort"] = to.Id;
            links.Add(link);
        }

        /// <summary>
        /// Shared by graph and unit variables: code number, config only for codes with settings,
        /// and the value in the code's own string form.
        /// </summary>
        private static JSONObject VarToJson(BGCalcVarLite variable)
        {
            var node = new JSONObject();
            node["id"] = new JSONNumber(variable.Id);
            node["code"] = new JSONNumber(variable.TypeCode.TypeCode);
            var config = variable.TypeCode.ConfigToString();
            if (config != null) node["config"] = config;
            node["value"] = variable.TypeCode.ValueToString(variable.Value);
            return node;
        }
    }

    /// <summary>
    /// Loads a graph saved by BGCalcSaverString. Units of unknown types and links to missing ports are skipped.
    /// </summary>
    public class BGCalcLoaderString
    {
        public void Load(BGCalcGraph graph, string data)
        {
            if (graph == null) throw new BGException("Graph can not be null");
            // Empty data leaves the graph untouched and fires no change event.
            if (string.IsNullOrEmpty(data)) return;
            var root = JSON.Parse(data);
            //the database is asked for only if a value or a type code refers to its objects
            BGRepo repoCache = null;
            // The repo is read from the graph at most once, and only when a type code or value
            // refers to database objects.
            Func<BGRepo> repo = () => repoCache ?? (repoCache = graph.Repo);

            // Events stay off while variables, units and links are added; a single change is fired
            // after the block.
            graph.WithEventsDisabled(() =>
            {
                var vars = root["vars"];
                if (vars != null)
                    foreach (var node in vars.Children)
                    {
                        var code = ReadCode(node, repo);
                        var container = graph.GetVars(true);
                        var id = (byte) Int(node["id"]);
                        // A variable whose id already exists in the graph is kept, and the saved
                        // one is skipped.
                        if (container.GetVar(id) != null) continue;
                        // The public flag is true only when the node is a JSON bool set to true.
                        container.AddVar(id, node["name"], code, code.ValueFromString(node["value"], RepoFor(code, repo)), node["public"] is JSONBool b && b.Bool);
                    }

                var id2Unit = new Dictionary<int, BGCalcUnitA>();
                var units = root["units"];
                if (units != null)
                    foreach (var node in units.Children)
                    {
                        var type = BGUtil.GetType(node["type"]);
                        if (type == null || !typeof(BGCalcUnitA).IsAssignableFrom(type)) continue;
                        // The unit type needs a parameterless constructor.
                        var unit = (BGCalcUnitA) Activator.CreateInstance(type);
                        // A missing or empty x or y reads as 0.
                        unit.SetPositionSilently(new UnityEngine.Vector2(Float(node["x"]), Float(node["y"])));
                        var unitVars = node["vars"];
                        if (unitVars != null)
                            foreach (var varNode in unitVars.Children)
                            {
                                var code = ReadCode(varNode, repo);
                                unit.GetVars(true).SetVar((byte) Int(varNode["id"]), code, code.ValueFromString(varNode["value"], RepoFor(code, repo)));
                            }

                        var id = Int(node["id"]);
                        // A unit is dropped when its id is taken or when the graph already has a
                        // start unit. It never enters id2Unit, so its links are dropped too.
                        if (graph.FindUnit((byte) id) != null || (unit is BGCalcUnitGraphStart && graph.StartUnit != null)) continue;
                        graph.AddUnit(unit, (byte) id);
                        id2Unit[id] = unit;

                        var defaults = node["defaults"];
                        if (defaults != null)
                            foreach (var valueNode in defaults.Children)
                            {
                                // Defaults go only to value inputs that still exist and support
                                // defaults. They are stored without conversion and without a
                                // change event.
                                if (!(unit.FindPort(valueNode["port"]) is BGCalcValueInput input) || !input.SupportDefaultValue) continue;
                                input.SetDefaultValueSilently(input.TypeCode.ValueFromString(valueNode["value"], RepoFor(input.TypeCode, repo)));
                            }
                    }

                var links = root["links"];
                if (links != null)
                    foreach (var node in links.Children)
                    {
                        // Both ends must be units created by this load, so links to units already
                        // in the graph are not restored.
                        if (!id2Unit.TryGetValue(Int(node["from"]), out var from) || !id2Unit.TryGetValue(Int(node["to"]), out var to)) continue;
                        var fromPort = from.FindPort(node["fromPort"]);
                        var toPort = to.FindPort(node["toPort"]);
                        // CanConnectTo returns false for a null toPort, so missing ports and pairs
                        // that are no longer compatible are skipped.
                        if (fromPort == null || !fromPort.CanConnectTo(toPort)) continue;
                        fromPort.Connect(toPort, false);
                    }
            });
            graph.FireChange();
        }

        /// <summary>
        /// An unknown code number makes the registry throw. The repo is fetched only for the
        /// EntityRuntime code, because its config is a table id that is looked up.
        /// </summary>
        private static BGCalcTypeCode ReadCode(JSONNode node, Func<BGRepo> repo)
        {
            string config = node["config"];
            var number = Int(node["code"]);
            return BGCalcTypeCodeRegistry.Get(number, config, BGCalcTypeCodeRegistry.Get(number) is BGCalcTypeCodeEntityRuntime ? repo() : null);
        }

        /// <summary>
        /// The codes whose values are ids of database objects that must be looked up.
        /// </summary>
        private static BGRepo RepoFor(BGCalcTypeCode code, Func<BGRepo> repo) =>
            code is BGCalcTypeCodeMeta || code is BGCalcTypeCodeField || code is BGCalcTypeCodeEntity || code is BGCalcTypeCodeCell ? repo() : null;

        /// <summary>
        /// Invariant culture keeps numbers independent of the machine's locale.
        /// </summary>
        private static int Int(string value) => int.Parse(value, CultureInfo.InvariantCulture);

        private static float Float(string value) => string.IsNullOrEmpty(value) ? 0 : float.Parse(value, CultureInfo.InvariantCulture);
    }
}
