/*
 * Bindable view model with an empty constructor; all of its behaviour comes from its base class.
 */
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;

namespace AlsaNex.ViewModel.PersonalLog
{
    public class PersonaLogTabPageRootViewModel : BindableViewModel
    {
        public PersonaLogTabPageRootViewModel()
        {
        }
    }
}
