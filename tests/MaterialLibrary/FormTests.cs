/*
 * Drives two form helpers against real tree and grid controls and checks what they build. The tree
 * test seeds the test database and passes a translator that upper-cases class names, so the
 * assertions can show the helper displays translated names. The grid test adds two text columns
 * and reads back their settings.
 */
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MaterialLibraryCOM.Utils;
using SharedStructures.API.Translate;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M19: the form helpers on real Windows Forms controls (under Xvfb).
    /// </summary>
    public class FormTests
    {
        /// <summary>
        /// The caller's translator; this one writes class names in capitals.
        /// </summary>
        private class CapitalsTranslator : IDefaultTranslator
        {
            /// <summary>
            /// Takes the dataset by reference and rewrites the ClassName of every row of its
            /// "class" table in place, so "Steel" reaches the tree as "STEEL".
            /// </summary>
            public void TranslateDataSet(ref DataSet ds)
            {
                foreach (DataRow row in ds.Tables["class"].Rows)
                {
                    row["ClassName"] = ((string)row["ClassName"]).ToUpperInvariant();
                }
            }
        }

        [Fact]
        public void FillMaterialStockTree_ShowsClassesWithTheirActiveMaterialsPrimaryOnesGreen()
        {
            TestDatabase.Create();
            using (var tree = new TreeView())
            {
                FormFunctions.fillMaterialStockTree(tree, new CapitalsTranslator());

                // Exactly one root is expected; it carries the tag -999 and is left as the
                // selected node.
                TreeNode top = Assert.Single(tree.Nodes.Cast<TreeNode>());
                Assert.Equal("Materials", top.Text);
                Assert.Equal(-999, top.Tag);
                Assert.Same(top, tree.SelectedNode);
                // Plastics has no active material, and the retired steel is left out.
                Assert.Equal(new[] { "1 STEEL", "2 ALUMINUM" }, top.Nodes.Cast<TreeNode>().Select(n => n.Tag + " " + n.Text));
                // Materials hang under their class node and are tagged with their material ID. A
                // description, when present, is appended in parentheses, as 1018 shows and 4140
                // does not.
                TreeNode[] steels = top.Nodes[0].Nodes.Cast<TreeNode>().ToArray();
                Assert.Equal(new[] { "1 1018 (Low carbon)", "2 4140" }, steels.Select(n => n.Tag + " " + n.Text));
                // 1018, whose PrimaryFlag is 1, is drawn green and 4140 keeps another colour.
                Assert.Equal(Color.Green, steels[0].ForeColor);
                Assert.NotEqual(Color.Green, steels[1].ForeColor);
            }
        }

        [Fact]
        public void AddDGTextColumn_AddsATextColumnAndOnlyTheLastFills()
        {
            using (var grid = new DataGridView())
            {
                // The arguments are data property, header, width and read-only flag. The second
                // call also passes visible false and fill true, which the asserts below read back.
                FormFunctions.addDGTextColumn(grid, "CommonName", "Name", 120, false);
                FormFunctions.addDGTextColumn(grid, "Comments", "Comments", 200, true, false, true);

                var name = (DataGridViewTextBoxColumn)grid.Columns[0];
                Assert.Equal(new object[] { "Name", "CommonName", false, true, 120 }, new object[] { name.HeaderText, name.DataPropertyName, name.ReadOnly, name.Visible, name.Width });
                Assert.NotEqual(DataGridViewAutoSizeColumnMode.Fill, name.AutoSizeMode);
                var comments = grid.Columns[1];
                Assert.True(comments.ReadOnly);
                Assert.False(comments.Visible);
                Assert.Equal(DataGridViewAutoSizeColumnMode.Fill, comments.AutoSizeMode);
            }
        }
    }
}
