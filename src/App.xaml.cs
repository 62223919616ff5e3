/*
 * Sets up the application: the first access to Database creates one SongDatabase that is then
 * shared through the static field, and the start page is SearchPage wrapped in a NavigationPage,
 * which gives pushed pages a navigation bar and a back stack.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VKApp
{
    public partial class App : Application
    {
        static SongDatabase database;
        public static SongDatabase Database
        {
            get
            {
                if (database == null)
                {
                    database = new SongDatabase();
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new SearchPage());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
