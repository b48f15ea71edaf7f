namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public partial class CsvProteinFileImportDialog
    {
        public CsvProteinFileImportDialog()
        {
            InitializeComponent();
        }
    }
}
