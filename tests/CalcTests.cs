/*
 * Checks that a calc int field gets its value by running a graph against the row being read, and
 * that it follows changes to the source field. It also checks that the graph survives a binary
 * write and read. HpPlusFive builds the graph: the start unit's flow runs SetResult, which takes
 * the sum from an int add fed by the current row's "hp" and a literal 5. GraphErrors checks the
 * default value and cycle and port-kind errors.
 */
using System;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Runtime side: a calc field's graph gives the field's value and is saved with the database.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class CalcTests
    {
        /// <summary>start -> set result; result = (current row's "hp") + literal 5</summary>
        private static BGCalcGraph HpPlusFive(BGMetaEntity meta)
        {
            var graph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.Int);
            graph.Repo = meta.Repo;

            var current = new BGCalcUnitGetCurrentEntity();
            var get = new BGCalcUnitDbGet();
            // Init with the table id makes this unit's output ports named by field id, which is
            // why the "hp" port below is found by its id string.
            get.Init(meta.Id);
            var literal = new BGCalcUnitLiteral();
            literal.Init(BGCalcTypeCodeRegistry.Int);
            var add = new BGCalcUnitIntAdd();
            var result = new BGCalcUnitSetResult();
            result.Init(BGCalcTypeCodeRegistry.Int);
            foreach (var unit in new BGCalcUnitI[] {current, get, literal, add, result}) graph.AddUnit(unit);

            // The literal's number lives in its variables, not on a port.
            literal.GetVars(false).GetVar(BGCalcUnitLiteral.ValueVarId).Value = 5;
            get.EntityInput.Connect(current.FindPort("entity"), true);
            add.FindPort("x").Connect(get.FindPort(meta.GetField("hp").Id.ToString()), true);
            add.FindPort("y").Connect(literal.FindPort("value"), true);
            result.FindPort("result").Connect(add.FindPort("sum"), true);
            // This is the only flow link; without it SetResult never runs and the field gives 0,
            // as GraphErrors shows.
            graph.StartUnit.Out.Connect(result.FindPort("in"), true);
            return graph;
        }

        [Fact]
        public void CalcIntFieldComputesFollowsAndSurvivesBinaryRoundTrip()
        {
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "monster");
            var hp = new BGFieldInt(meta, "hp");
            var total = new BGFieldCalcInt(meta, "total");
            var orc = meta.NewEntity();
            orc.Set("hp", 40);

            total.Graph = HpPlusFive(meta);
            // Row hp is 40, so 40 + 5 = 45.
            Assert.Equal(45, total[orc.Index]);

            // Changing hp through the field's indexer changes the calc result, 10 + 5 = 15.
            hp[orc.Index] = 10;
            Assert.Equal(15, orc.Get<int>("total"));

            var read = new BGRepoBinary().Read(new BGRepoBinary().Write(repo));
            var readMeta = read["monster"];
            var readTotal = Assert.IsType<BGFieldCalcInt>(readMeta.GetField("total"));
            Assert.Equal(15, readTotal[0]);
            // The start unit plus the five units added in HpPlusFive make six.
            Assert.Equal(6, readTotal.Graph.UnitsCount); // start + 5

            readMeta.GetField<int>("hp")[0] = 100;
            // The read graph uses the read database's hp, so 100 + 5 = 105.
            Assert.Equal(105, readTotal[0]);
        }

        [Fact]
        public void GraphErrors()
        {
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "monster");
            var total = new BGFieldCalcInt(meta, "total");
            var orc = meta.NewEntity();

            // no graph, or a graph whose flow never reaches SetResult: the default value
            Assert.Equal(0, total[orc.Index]);
            total.Graph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.Int);
            Assert.Equal(0, total[orc.Index]);

            // a value cycle: the error names the unit
            var graph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.Int);
            var add1 = new BGCalcUnitIntAdd();
            var add2 = new BGCalcUnitIntAdd();
            var result = new BGCalcUnitSetResult();
            result.Init(BGCalcTypeCodeRegistry.Int);
            graph.AddUnit(add1);
            graph.AddUnit(add2);
            graph.AddUnit(result);
            // Each add's x takes the other's sum, so reading add1's sum loops back to itself.
            add1.FindPort("x").Connect(add2.FindPort("sum"), true);
            add2.FindPort("x").Connect(add1.FindPort("sum"), true);
            result.FindPort("result").Connect(add1.FindPort("sum"), true);
            graph.StartUnit.Out.Connect(result.FindPort("in"), true);
            total.Graph = graph;
            var e = Assert.ThrowsAny<Exception>(() => total[orc.Index]);
            Assert.Contains("Cycle", e.Message);
            // The exception's Data entry "u" carries the failing unit's name.
            Assert.Equal("Add (int)", e.Data["u"]);

            // a port can not be linked to a port of another kind
            Assert.False(add1.FindPort("x").CanConnectTo(result.FindPort("in")));
            // A value input linked to a flow output is refused with BGException.
            Assert.Throws<BGException>(() => add1.FindPort("x").Connect(graph.StartUnit.Out, true));
        }
    }
}
