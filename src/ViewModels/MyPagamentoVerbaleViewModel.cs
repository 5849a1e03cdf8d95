using PriroRel.Models;

namespace PriroRel.ViewModels
{
    /// <summary>
    /// Modulo di pagamento di un accertamento
    /// </summary>
    public class MyPagamentoVerbaleViewModel : ViewModelBase
    {
        MyDatiVerbale _MyDatiVerbale;
        public MyDatiVerbale MyDatiVerbale
        {
            get { return _MyDatiVerbale; }
            set { _MyDatiVerbale = value; OnPropertyChanged("MyDatiVerbale"); }
        }

        public MyPagamentoVerbaleViewModel(MyDatiVerbale datiVerbale)
        {
            MyDatiVerbale = datiVerbale ?? new MyDatiVerbale();
        }

        /// <summary>
        /// Riporta il modulo vuoto
        /// </summary>
        public void Init()
        {
            MyDatiVerbale = new MyDatiVerbale();
        }
    }
}
