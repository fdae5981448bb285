namespace PelnoRio.UI.Pages.Reports {
    using Xamarin.Forms;
    
    
    public partial class ServiceEditFormView : Xamarin.Forms.ContentView {
        
        private void __InitComponentRuntime() {
            // The XAML must load first, because the named elements only exist once it has run;
            // every lookup below depends on this order.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ServiceEditFormView));
            // Each field is null if no element with that exact name exists in the XAML.
            rootView = this.FindByName<ContentView>("rootView");
            scrollView = this.FindByName<ScrollView>("scrollView");
            stackLayoutRoot = this.FindByName<StackLayout>("stackLayoutRoot");
            entryConterReadingH = this.FindByName<Entry>("entryConterReadingH");
            entryConterReadingKm = this.FindByName<Entry>("entryConterReadingKm");
            stackLayoutEmployees = this.FindByName<StackLayout>("stackLayoutEmployees");
            stackLayoutMaterial = this.FindByName<StackLayout>("stackLayoutMaterial");
            dropEffect = this.FindByName<PelnoRio.UI.Effects.MultitaskingDropEffect>("dropEffect");
        }
    }
}
