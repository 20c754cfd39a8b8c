namespace Galnetix {
   
   
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galnetix.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AboutTitle1 {
            get {
                return ResourceManager.GetString("AboutTitle1", resourceCulture);
            }
        }
        
        public static string AppTitle1 {
            get {
                return ResourceManager.GetString("AppTitle1", resourceCulture);
            }
        }
        
        public static string AppTitle10 {
            get {
                return ResourceManager.GetString("AppTitle10", resourceCulture);
            }
        }
        
        public static string AppTitle11 {
            get {
                return ResourceManager.GetString("AppTitle11", resourceCulture);
            }
        }
        
        public static string AppTitle12 {
            get {
                return ResourceManager.GetString("AppTitle12", resourceCulture);
            }
        }
        
        public static string AppTitle13 {
            get {
                return ResourceManager.GetString("AppTitle13", resourceCulture);
            }
        }
        
        public static string AppTitle2 {
            get {
                return ResourceManager.GetString("AppTitle2", resourceCulture);
            }
        }
        
        public static string AppTitle3 {
            get {
                return ResourceManager.GetString("AppTitle3", resourceCulture);
            }
        }
        
        public static string AppTitle4 {
            get {
                return ResourceManager.GetString("AppTitle4", resourceCulture);
            }
        }
        
        public static string AppTitle5 {
            get {
                return ResourceManager.GetString("AppTitle5", resourceCulture);
            }
        }
        
        public static string AppTitle6 {
            get {
                return ResourceManager.GetString("AppTitle6", resourceCulture);
            }
        }
        
        public static string AppTitle7 {
            get {
                return ResourceManager.GetString("AppTitle7", resourceCulture);
            }
        }
        
        public static string AppTitle8 {
            get {
                return ResourceManager.GetString("AppTitle8", resourceCulture);
            }
        }
        
        public static string AppTitle9 {
            get {
                return ResourceManager.GetString("AppTitle9", resourceCulture);
            }
        }
        
        public static string ButtonText1 {
            get {
                return ResourceManager.GetString("ButtonText1", resourceCulture);
            }
        }
        
        public static string ButtonText2 {
            get {
                return ResourceManager.GetString("ButtonText2", resourceCulture);
            }
        }
        
        public static string ButtonText3 {
            get {
                return ResourceManager.GetString("ButtonText3", resourceCulture);
            }
        }
        
        public static string ButtonText4 {
            get {
                return ResourceManager.GetString("ButtonText4", resourceCulture);
            }
        }
        
        public static string ButtonText6 {
            get {
                return ResourceManager.GetString("ButtonText6", resourceCulture);
            }
        }
        
        public static string ButtonText7 {
            get {
                return ResourceManager.GetString("ButtonText7", resourceCulture);
            }
        }
        
        public static string ButtonText8 {
            get {
                return ResourceManager.GetString("ButtonText8", resourceCulture);
            }
        }
        
        public static string ButtonText9 {
            get {
                return ResourceManager.GetString("ButtonText9", resourceCulture);
            }
        }
        
        public static string ChannelTitle1 {
            get {
                return ResourceManager.GetString("ChannelTitle1", resourceCulture);
            }
        }
        
        public static string ChannelTitle10 {
            get {
                return ResourceManager.GetString("ChannelTitle10", resourceCulture);
            }
        }
        
        public static string ChannelTitle11 {
            get {
                return ResourceManager.GetString("ChannelTitle11", resourceCulture);
            }
        }
        
        public static string ChannelTitle12 {
            get {
                return ResourceManager.GetString("ChannelTitle12", resourceCulture);
            }
        }
        
        public static string ChannelTitle13 {
            get {
                return ResourceManager.GetString("ChannelTitle13", resourceCulture);
            }
        }
        
        public static string ChannelTitle14 {
            get {
                return ResourceManager.GetString("ChannelTitle14", resourceCulture);
            }
        }
        
        public static string ChannelTitle15 {
            get {
                return ResourceManager.GetString("ChannelTitle15", resourceCulture);
            }
        }
        
        public static string ChannelTitle16 {
            get {
                return ResourceManager.GetString("ChannelTitle16", resourceCulture);
            }
        }
        
        public static string ChannelTitle17 {
            get {
                return ResourceManager.GetString("ChannelTitle17", resourceCulture);
            }
        }
        
        public static string ChannelTitle18 {
            get {
                return ResourceManager.GetString("ChannelTitle18", resourceCulture);
            }
        }
        
        public static string ChannelTitle2 {
            get {
                return ResourceManager.GetString("ChannelTitle2", resourceCulture);
            }
        }
        
        public static string ChannelTitle3 {
            get {
                return ResourceManager.GetString("ChannelTitle3", resourceCulture);
            }
        }
        
        public static string ChannelTitle4 {
            get {
                return ResourceManager.GetString("ChannelTitle4", resourceCulture);
            }
        }
        
        public static string ChannelTitle5 {
            get {
                return ResourceManager.GetString("ChannelTitle5", resourceCulture);
            }
        }
        
        public static string ChannelTitle6 {
            get {
                return ResourceManager.GetString("ChannelTitle6", resourceCulture);
            }
        }
        
        public static string ChannelTitle7 {
            get {
                return ResourceManager.GetString("ChannelTitle7", resourceCulture);
            }
        }
        
        public static string ChannelTitle8 {
            get {
                return ResourceManager.GetString("ChannelTitle8", resourceCulture);
            }
        }
        
        public static string ChannelTitle9 {
            get {
                return ResourceManager.GetString("ChannelTitle9", resourceCulture);
            }
        }
        
        public static string FeedTitle1 {
            get {
                return ResourceManager.GetString("FeedTitle1", resourceCulture);
            }
        }
        
        public static string FeedTitle10 {
            get {
                return ResourceManager.GetString("FeedTitle10", resourceCulture);
            }
        }
        
        public static string FeedTitle11 {
            get {
                return ResourceManager.GetString("FeedTitle11", resourceCulture);
            }
        }
        
        public static string FeedTitle12 {
            get {
                return ResourceManager.GetString("FeedTitle12", resourceCulture);
            }
        }
        
        public static string FeedTitle13 {
            get {
                return ResourceManager.GetString("FeedTitle13", resourceCulture);
            }
        }
        
        public static string FeedTitle14 {
            get {
                return ResourceManager.GetString("FeedTitle14", resourceCulture);
            }
        }
        
        public static string FeedTitle15 {
            get {
                return ResourceManager.GetString("FeedTitle15", resourceCulture);
            }
        }
        
        public static string FeedTitle16 {
            get {
                return ResourceManager.GetString("FeedTitle16", resourceCulture);
            }
        }
        
        public static string FeedTitle2 {
            get {
                return ResourceManager.GetString("FeedTitle2", resourceCulture);
            }
        }
        
        public static string FeedTitle3 {
            get {
                return ResourceManager.GetString("FeedTitle3", resourceCulture);
            }
        }
        
        public static string FeedTitle4 {
            get {
                return ResourceManager.GetString("FeedTitle4", resourceCulture);
            }
        }
        
        public static string FeedTitle5 {
            get {
                return ResourceManager.GetString("FeedTitle5", resourceCulture);
            }
        }
        
        public static string FeedTitle6 {
            get {
                return ResourceManager.GetString("FeedTitle6", resourceCulture);
            }
        }
        
        public static string FeedTitle7 {
            get {
                return ResourceManager.GetString("FeedTitle7", resourceCulture);
            }
        }
        
        public static string FeedTitle8 {
            get {
                return ResourceManager.GetString("FeedTitle8", resourceCulture);
            }
        }
        
        public static string FeedTitle9 {
            get {
                return ResourceManager.GetString("FeedTitle9", resourceCulture);
            }
        }
        
        public static string LocalTitle1 {
            get {
                return ResourceManager.GetString("LocalTitle1", resourceCulture);
            }
        }
        
        public static string LocalTitle2 {
            get {
                return ResourceManager.GetString("LocalTitle2", resourceCulture);
            }
        }
        
        public static string LoginTitle1 {
            get {
                return ResourceManager.GetString("LoginTitle1", resourceCulture);
            }
        }
        
        public static string LoginTitle2 {
            get {
                return ResourceManager.GetString("LoginTitle2", resourceCulture);
            }
        }
        
        public static string LoginTitle3 {
            get {
                return ResourceManager.GetString("LoginTitle3", resourceCulture);
            }
        }
        
        public static string LoginTitle4 {
            get {
                return ResourceManager.GetString("LoginTitle4", resourceCulture);
            }
        }
        
        public static string MainTitle1 {
            get {
                return ResourceManager.GetString("MainTitle1", resourceCulture);
            }
        }
        
        public static string MyLocal1 {
            get {
                return ResourceManager.GetString("MyLocal1", resourceCulture);
            }
        }
        
        public static string MyPlayTitle1 {
            get {
                return ResourceManager.GetString("MyPlayTitle1", resourceCulture);
            }
        }
        
        public static string MyUploadTitle1 {
            get {
                return ResourceManager.GetString("MyUploadTitle1", resourceCulture);
            }
        }
        
        public static string MyUploadTitle10 {
            get {
                return ResourceManager.GetString("MyUploadTitle10", resourceCulture);
            }
        }
        
        public static string MyUploadTitle11 {
            get {
                return ResourceManager.GetString("MyUploadTitle11", resourceCulture);
            }
        }
        
        public static string MyUploadTitle12 {
            get {
                return ResourceManager.GetString("MyUploadTitle12", resourceCulture);
            }
        }
        
        public static string MyUploadTitle13 {
            get {
                return ResourceManager.GetString("MyUploadTitle13", resourceCulture);
            }
        }
        
        public static string MyUploadTitle14 {
            get {
                return ResourceManager.GetString("MyUploadTitle14", resourceCulture);
            }
        }
        
        public static string MyUploadTitle15 {
            get {
                return ResourceManager.GetString("MyUploadTitle15", resourceCulture);
            }
        }
        
        public static string MyUploadTitle16 {
            get {
                return ResourceManager.GetString("MyUploadTitle16", resourceCulture);
            }
        }
        
        public static string MyUploadTitle17 {
            get {
                return ResourceManager.GetString("MyUploadTitle17", resourceCulture);
            }
        }
        
        public static string MyUploadTitle18 {
            get {
                return ResourceManager.GetString("MyUploadTitle18", resourceCulture);
            }
        }
        
        public static string MyUploadTitle2 {
            get {
                return ResourceManager.GetString("MyUploadTitle2", resourceCulture);
            }
        }
        
        public static string MyUploadTitle3 {
            get {
                return ResourceManager.GetString("MyUploadTitle3", resourceCulture);
            }
        }
        
        public static string MyUploadTitle4 {
            get {
                return ResourceManager.GetString("MyUploadTitle4", resourceCulture);
            }
        }
        
        public static string MyUploadTitle5 {
            get {
                return ResourceManager.GetString("MyUploadTitle5", resourceCulture);
            }
        }
        
        public static string MyUploadTitle6 {
            get {
                return ResourceManager.GetString("MyUploadTitle6", resourceCulture);
            }
        }
        
        public static string MyUploadTitle7 {
            get {
                return ResourceManager.GetString("MyUploadTitle7", resourceCulture);
            }
        }
        
        public static string MyUploadTitle8 {
            get {
                return ResourceManager.GetString("MyUploadTitle8", resourceCulture);
            }
        }
        
        public static string MyUploadTitle9 {
            get {
                return ResourceManager.GetString("MyUploadTitle9", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle1 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle1", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle10 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle10", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle2 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle2", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle3 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle3", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle4 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle4", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle5 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle5", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle6 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle6", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle7 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle7", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle8 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle8", resourceCulture);
            }
        }
        
        public static string MyGalneTixTitle9 {
            get {
                return ResourceManager.GetString("MyGalneTixTitle9", resourceCulture);
            }
        }
        
        public static string RegisterTitle1 {
            get {
                return ResourceManager.GetString("RegisterTitle1", resourceCulture);
            }
        }
        
        public static string RegisterTitle10 {
            get {
                return ResourceManager.GetString("RegisterTitle10", resourceCulture);
            }
        }
        
        public static string RegisterTitle2 {
            get {
                return ResourceManager.GetString("RegisterTitle2", resourceCulture);
            }
        }
        
        public static string RegisterTitle3 {
            get {
                return ResourceManager.GetString("RegisterTitle3", resourceCulture);
            }
        }
        
        public static string RegisterTitle4 {
            get {
                return ResourceManager.GetString("RegisterTitle4", resourceCulture);
            }
        }
        
        public static string RegisterTitle5 {
            get {
                return ResourceManager.GetString("RegisterTitle5", resourceCulture);
            }
        }
        
        public static string RegisterTitle6 {
            get {
                return ResourceManager.GetString("RegisterTitle6", resourceCulture);
            }
        }
        
        public static string RegisterTitle7 {
            get {
                return ResourceManager.GetString("RegisterTitle7", resourceCulture);
            }
        }
        
        public static string RegisterTitle8 {
            get {
                return ResourceManager.GetString("RegisterTitle8", resourceCulture);
            }
        }
        
        public static string RegisterTitle9 {
            get {
                return ResourceManager.GetString("RegisterTitle9", resourceCulture);
            }
        }
        
        public static string ShootTitle1 {
            get {
                return ResourceManager.GetString("ShootTitle1", resourceCulture);
            }
        }
        
        public static string Tblock1 {
            get {
                return ResourceManager.GetString("Tblock1", resourceCulture);
            }
        }
        
        public static string Tblock2 {
            get {
                return ResourceManager.GetString("Tblock2", resourceCulture);
            }
        }
        
        public static string Tblock3 {
            get {
                return ResourceManager.GetString("Tblock3", resourceCulture);
            }
        }
        
        public static string Tblock4 {
            get {
                return ResourceManager.GetString("Tblock4", resourceCulture);
            }
        }
        
        public static string TextBoxSearchToolTip {
            get {
                return ResourceManager.GetString("TextBoxSearchToolTip", resourceCulture);
            }
        }
        
        public static string TextBoxSearchToolTip1 {
            get {
                return ResourceManager.GetString("TextBoxSearchToolTip1", resourceCulture);
            }
        }
        
        public static string TiShiYu1 {
            get {
                return ResourceManager.GetString("TiShiYu1", resourceCulture);
            }
        }
        
        public static string TiShiYu10 {
            get {
                return ResourceManager.GetString("TiShiYu10", resourceCulture);
            }
        }
        
        public static string TiShiYu11 {
            get {
                return ResourceManager.GetString("TiShiYu11", resourceCulture);
            }
        }
        
        public static string TiShiYu12 {
            get {
                return ResourceManager.GetString("TiShiYu12", resourceCulture);
            }
        }
        
        public static string TiShiYu13 {
            get {
                return ResourceManager.GetString("TiShiYu13", resourceCulture);
            }
        }
        
        public static string TiShiYu14 {
            get {
                return ResourceManager.GetString("TiShiYu14", resourceCulture);
            }
        }
        
        public static string TiShiYu15 {
            get {
                return ResourceManager.GetString("TiShiYu15", resourceCulture);
            }
        }
        
        public static string TiShiYu16 {
            get {
                return ResourceManager.GetString("TiShiYu16", resourceCulture);
            }
        }
        
        public static string TiShiYu17 {
            get {
                return ResourceManager.GetString("TiShiYu17", resourceCulture);
            }
        }
        
        public static string TiShiYu18 {
            get {
                return ResourceManager.GetString("TiShiYu18", resourceCulture);
            }
        }
        
        public static string TiShiYu19 {
            get {
                return ResourceManager.GetString("TiShiYu19", resourceCulture);
            }
        }
        
        public static string TiShiYu2 {
            get {
                return ResourceManager.GetString("TiShiYu2", resourceCulture);
            }
        }
        
        public static string TiShiYu20 {
            get {
                return ResourceManager.GetString("TiShiYu20", resourceCulture);
            }
        }
        
        public static string TiShiYu21 {
            get {
                return ResourceManager.GetString("TiShiYu21", resourceCulture);
            }
        }
        
        public static string TiShiYu22 {
            get {
                return ResourceManager.GetString("TiShiYu22", resourceCulture);
            }
        }
        
        public static string TiShiYu23 {
            get {
                return ResourceManager.GetString("TiShiYu23", resourceCulture);
            }
        }
        
        public static string TiShiYu24 {
            get {
                return ResourceManager.GetString("TiShiYu24", resourceCulture);
            }
        }
        
        public static string TiShiYu25 {
            get {
                return ResourceManager.GetString("TiShiYu25", resourceCulture);
            }
        }
        
        public static string TiShiYu26 {
            get {
                return ResourceManager.GetString("TiShiYu26", resourceCulture);
            }
        }
        
        public static string TiShiYu27 {
            get {
                return ResourceManager.GetString("TiShiYu27", resourceCulture);
            }
        }
        
        public static string TiShiYu28 {
            get {
                return ResourceManager.GetString("TiShiYu28", resourceCulture);
            }
        }
        
        public static string TiShiYu29 {
            get {
                return ResourceManager.GetString("TiShiYu29", resourceCulture);
            }
        }
        
        public static string TiShiYu3 {
            get {
                return ResourceManager.GetString("TiShiYu3", resourceCulture);
            }
        }
        
        public static string TiShiYu30 {
            get {
                return ResourceManager.GetString("TiShiYu30", resourceCulture);
            }
        }
        
        public static string TiShiYu31 {
            get {
                return ResourceManager.GetString("TiShiYu31", resourceCulture);
            }
        }
        
        public static string TiShiYu32 {
            get {
                return ResourceManager.GetString("TiShiYu32", resourceCulture);
            }
        }
        
        public static string TiShiYu33 {
            get {
                return ResourceManager.GetString("TiShiYu33", resourceCulture);
            }
        }
        
        public static string TiShiYu34 {
            get {
                return ResourceManager.GetString("TiShiYu34", resourceCulture);
            }
        }
        
        public static string TiShiYu35 {
            get {
                return ResourceManager.GetString("TiShiYu35", resourceCulture);
            }
        }
        
        public static string TiShiYu36 {
            get {
                return ResourceManager.GetString("TiShiYu36", resourceCulture);
            }
        }
        
        public static string TiShiYu37 {
            get {
                return ResourceManager.GetString("TiShiYu37", resourceCulture);
            }
        }
        
        public static string TiShiYu38 {
            get {
                return ResourceManager.GetString("TiShiYu38", resourceCulture);
            }
        }
        
        public static string TiShiYu39 {
            get {
                return ResourceManager.GetString("TiShiYu39", resourceCulture);
            }
        }
        
        public static string TiShiYu4 {
            get {
                return ResourceManager.GetString("TiShiYu4", resourceCulture);
            }
        }
        
        public static string TiShiYu40 {
            get {
                return ResourceManager.GetString("TiShiYu40", resourceCulture);
            }
        }
        
        public static string TiShiYu41 {
            get {
                return ResourceManager.GetString("TiShiYu41", resourceCulture);
            }
        }
        
        public static string TiShiYu42 {
            get {
                return ResourceManager.GetString("TiShiYu42", resourceCulture);
            }
        }
        
        public static string TiShiYu43 {
            get {
                return ResourceManager.GetString("TiShiYu43", resourceCulture);
            }
        }
        
        public static string TiShiYu44 {
            get {
                return ResourceManager.GetString("TiShiYu44", resourceCulture);
            }
        }
        
        public static string TiShiYu45 {
            get {
                return ResourceManager.GetString("TiShiYu45", resourceCulture);
            }
        }
        
        public static string TiShiYu46 {
            get {
                return ResourceManager.GetString("TiShiYu46", resourceCulture);
            }
        }
        
        public static string TiShiYu47 {
            get {
                return ResourceManager.GetString("TiShiYu47", resourceCulture);
            }
        }
        
        public static string TiShiYu48 {
            get {
                return ResourceManager.GetString("TiShiYu48", resourceCulture);
            }
        }
        
        public static string TiShiYu49 {
            get {
                return ResourceManager.GetString("TiShiYu49", resourceCulture);
            }
        }
        
        public static string TiShiYu5 {
            get {
                return ResourceManager.GetString("TiShiYu5", resourceCulture);
            }
        }
        
        public static string TiShiYu50 {
            get {
                return ResourceManager.GetString("TiShiYu50", resourceCulture);
            }
        }
        
        public static string TiShiYu51 {
            get {
                return ResourceManager.GetString("TiShiYu51", resourceCulture);
            }
        }
        
        public static string TiShiYu52 {
            get {
                return ResourceManager.GetString("TiShiYu52", resourceCulture);
            }
        }
        
        public static string TiShiYu53 {
            get {
                return ResourceManager.GetString("TiShiYu53", resourceCulture);
            }
        }
        
        public static string TiShiYu54 {
            get {
                return ResourceManager.GetString("TiShiYu54", resourceCulture);
            }
        }
        
        public static string TiShiYu55 {
            get {
                return ResourceManager.GetString("TiShiYu55", resourceCulture);
            }
        }
        
        public static string TiShiYu56 {
            get {
                return ResourceManager.GetString("TiShiYu56", resourceCulture);
            }
        }
        
        public static string TiShiYu57 {
            get {
                return ResourceManager.GetString("TiShiYu57", resourceCulture);
            }
        }
        
        public static string TiShiYu58 {
            get {
                return ResourceManager.GetString("TiShiYu58", resourceCulture);
            }
        }
        
        public static string TiShiYu59 {
            get {
                return ResourceManager.GetString("TiShiYu59", resourceCulture);
            }
        }
        
        public static string TiShiYu6 {
            get {
                return ResourceManager.GetString("TiShiYu6", resourceCulture);
            }
        }
        
        public static string TiShiYu60 {
            get {
                return ResourceManager.GetString("TiShiYu60", resourceCulture);
            }
        }
        
        public static string TiShiYu61 {
            get {
                return ResourceManager.GetString("TiShiYu61", resourceCulture);
            }
        }
        
        public static string TiShiYu62 {
            get {
                return ResourceManager.GetString("TiShiYu62", resourceCulture);
            }
        }
        
        public static string TiShiYu63 {
            get {
                return ResourceManager.GetString("TiShiYu63", resourceCulture);
            }
        }
        
        public static string TiShiYu64 {
            get {
                return ResourceManager.GetString("TiShiYu64", resourceCulture);
            }
        }
        
        public static string TiShiYu65 {
            get {
                return ResourceManager.GetString("TiShiYu65", resourceCulture);
            }
        }
        
        public static string TiShiYu66 {
            get {
                return ResourceManager.GetString("TiShiYu66", resourceCulture);
            }
        }
        
        public static string TiShiYu67 {
            get {
                return ResourceManager.GetString("TiShiYu67", resourceCulture);
            }
        }
        
        public static string TiShiYu68 {
            get {
                return ResourceManager.GetString("TiShiYu68", resourceCulture);
            }
        }
        
        public static string TiShiYu69 {
            get {
                return ResourceManager.GetString("TiShiYu69", resourceCulture);
            }
        }
        
        public static string TiShiYu7 {
            get {
                return ResourceManager.GetString("TiShiYu7", resourceCulture);
            }
        }
        
        public static string TiShiYu70 {
            get {
                return ResourceManager.GetString("TiShiYu70", resourceCulture);
            }
        }
        
        public static string TiShiYu8 {
            get {
                return ResourceManager.GetString("TiShiYu8", resourceCulture);
            }
        }
        
        public static string TiShiYu9 {
            get {
                return ResourceManager.GetString("TiShiYu9", resourceCulture);
            }
        }
    }
}
