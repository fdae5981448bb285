/*
 * Gives the Android view presenter a Forms page presenter that supports popups. The property below
 * creates that page presenter on first read and registers it in the IoC container, so it is
 * created once and other code can resolve the same instance.
 */
using System.Collections.Generic;
using System.Reflection;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Forms.Presenters;
using Seldenor.ModalPopup.Presenters;
using Xamarin.Forms;

namespace PelnoRio.Droid {


		[Preserve (AllMembers = true)]
    public class ExtendedMvxFormsAndroidViewPresenter: 
            MvxFormsAndroidViewPresenter {

        IMvxFormsPagePresenter _formsPagePresenter;

        public ExtendedMvxFormsAndroidViewPresenter (
                    IEnumerable<Assembly> androidViewAssemblies, 
                    Application formsApplication) : 
                base (androidViewAssemblies, formsApplication) {           
        }

        public override IMvxFormsPagePresenter FormsPagePresenter {
					
						get {
							if (_formsPagePresenter == null) {
								_formsPagePresenter = new MvxRgPopupFormsPagePresenter (
										this);
								// The generic type is inferred as IMvxFormsPagePresenter, so this
								// instance is what resolving that interface returns. A presenter
								// assigned through the setter is stored but not registered.
								Mvx.IoCProvider.RegisterSingleton (_formsPagePresenter);
							}
							return _formsPagePresenter; 
						}
						set { _formsPagePresenter = value; }
        }
    }
}
