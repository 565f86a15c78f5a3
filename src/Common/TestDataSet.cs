using System.Data;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Shows a DataSet in a window, for testing.
    /// </summary>
    public static class TestDataSet
    {
        public static void ShowGrid(DataSet ds)
        {
            using (Form form = new Form())
            {
                DataGrid grid = new DataGrid();
                grid.Dock = DockStyle.Fill;
                grid.DataSource = ds;
                form.Controls.Add(grid);
                form.ShowDialog();
            }
        }
    }
}
