using PriroRel.Models;
using Xamarin.Forms;

namespace PriroRel.Validator
{
    /// <summary>
    /// Controlla, a ogni modifica del testo, che il campo contenga un indirizzo email valido
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        public bool IsValid { get; private set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += TestoCambiato;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= TestoCambiato;
            base.OnDetachingFrom(bindable);
        }

        void TestoCambiato(object sender, TextChangedEventArgs e)
        {
            IsValid = Utility.ValidaIndirizzoEmail(e.NewTextValue);
        }
    }
}
