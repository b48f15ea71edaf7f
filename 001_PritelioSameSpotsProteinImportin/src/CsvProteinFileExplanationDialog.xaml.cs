namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public partial class CsvProteinFileExplanationDialog
    {
        public CsvProteinFileExplanationDialog()
        {
            InitializeComponent();
        }
    }
}
