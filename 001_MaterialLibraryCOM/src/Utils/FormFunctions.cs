/*
 * Provides WinForms helpers: one adds a bound text column to a DataGridView, and the other
 * rebuilds a TreeView as a root node over material classes, with active materials under each
 * class. The tree reads class rows by SQL and materials from MaterialService, then groups
 * materials under classes by MaterialClassID.
 */
using System;
using System.Linq;
using SharedStructures.API.Translate;
using System.Windows.Forms;
using System.Data;
using MaterialLibraryCOM.Models;

namespace MaterialLibraryCOM.Utils
{
    public static class FormFunctions
    {
        /// <summary>
        /// Adds a text column to a DataGridView.
        /// </summary>
        /// <param name="dgName">the name of the DGV control</param>
        /// <param name="colName">The column name as it exists in the data adapter (so you can save)</param>
        /// <param name="headerName">The column name one desires as the column header</param>
        /// <param name="width">the width to display of the column</param>
        /// <param name="read_only">boolean representing if column should be read only</param>
        public static void addDGTextColumn(DataGridView dgName, string colName, string headerName, int width, bool read_only = true, bool visible = true, bool lastColumn = false)
        {
            DataGridViewTextBoxColumn txtColumn = new DataGridViewTextBoxColumn();
            txtColumn.HeaderText = headerName;
            // DataPropertyName binds the column to the data source field of that name, so edits in
            // this column go back to that field.
            txtColumn.DataPropertyName = colName;
            txtColumn.ReadOnly = read_only;
            txtColumn.Visible = visible;
            txtColumn.Width = width;
            txtColumn.Resizable = DataGridViewTriState.True;
            // Fill mode makes only the final column stretch across the grid's remaining width.
            if(lastColumn)
            {
                txtColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            dgName.Columns.Add(txtColumn);
        }

        public static void fillMaterialStockTree(TreeView tvName, IDefaultTranslator translator)
        {
            // Clearing first makes a repeated call replace the tree instead of appending a second
            // root.
            tvName.Nodes.Clear();

            System.Data.DataSet dtClass = new System.Data.DataSet();
            SharedStructures.Database.FillDataSet(dtClass, "class", "SELECT MaterialClassID, ClassName FROM tblMaterialClass");

            TreeNode tnTop = new TreeNode();
            // The root's Tag is the int -999, while class and material tags are strings, so code
            // reading Tag must handle both types.
            tnTop.Tag = -999;
            tnTop.Text = "Materials";
            try
            {
                MaterialService ms = new MaterialService();
                ActiveMaterialDisplay[] mats = ms.GetActiveMaterialsDisplay();
                // Translation runs on the class dataset before the loop, so the displayed class
                // names come from the translated rows, and MaterialClassID is read from those same
                // rows to match materials.
                translator.TranslateDataSet(ref dtClass);

                foreach (System.Data.DataRow dr in dtClass.Tables["class"].Rows)
                {
                    TreeNode tnClass = new TreeNode();
                    tnClass.Tag = dr["MaterialClassID"].ToString();
                    tnClass.Text = dr["ClassName"].ToString();
                    var mat_filter = mats.Where(mat => mat.MaterialClassID == dr.Field<long>("MaterialClassID"));
                    // Classes with no active materials are left out of the tree entirely.
                    if (mat_filter.Count() != 0)
                    {
                        foreach (var mat in mat_filter)
                        {
                            TreeNode tnMat = new TreeNode();
                            tnMat.Tag = mat.MaterialID.ToString();
                            tnMat.Text = mat.CommonName;
                            // Primary materials are drawn in green, and a non-empty description is
                            // appended in parentheses, for example "Name (desc)".
                            if (mat.PrimaryFlag == 1)
                            {
                                tnMat.ForeColor = System.Drawing.Color.Green;
                            }
                            if (mat.Description != null && mat.Description.Length > 0)
                            {
                                tnMat.Text += " (" + mat.Description + ")";
                            }
                            tnClass.Nodes.Add(tnMat);
                            tnClass.Expand();
                        }

                        tnTop.Nodes.Add(tnClass);
                        tnTop.Expand();
                    }
                }
            }
            catch (Exception)
            {
            }
            // The root is added and selected even if loading threw inside the try block; in that
            // case it may have no class children.
            tvName.Nodes.Add(tnTop);

            tvName.Nodes[0].Expand();
            tvName.SelectedNode = tvName.Nodes[0];
        }
    }
}
