/*
 * Maps records of the Parse class "AssetLibrary" to a typed object holding a name and one file per
 * platform bundle. Each property goes through ParseObject's GetProperty and SetProperty, passing
 * the property's own name, which the Parse SDK resolves to the stored field given in its
 * ParseFieldName attribute.
 */
using UnityEngine;
using Parse;

namespace ParseModule.ServerData
{
    [ParseClassName("AssetLibrary")]
    public class ServerAsset : ParseObject
    {
        [ParseFieldName("name")]
        public string Name
        {
            // The string key must stay equal to the property name; renaming one without the other
            // breaks the field lookup.
            get { return GetProperty<string>("Name"); }
            set { SetProperty<string>(value, "Name"); }
        }

        //Android bundle
        [ParseFieldName("androidBundle")]
        public ParseFile AndroidBundle
        {
            get { return GetProperty<ParseFile>("AndroidBundle"); }
            set { SetProperty<ParseFile>(value, "AndroidBundle"); }
        }

        //Ios bundle
        [ParseFieldName("iOSBundle")]
        public ParseFile IosBundle
        {
            get { return GetProperty<ParseFile>("IosBundle"); }
            set { SetProperty<ParseFile>(value, "IosBundle"); }
        }

        //Windows phone bundle
        [ParseFieldName("windowsPhoneBundle")]
        public ParseFile WindowsPhoneBundle
        {
            get { return GetProperty<ParseFile>("WindowsPhoneBundle"); }
            set { SetProperty<ParseFile>(value, "WindowsPhoneBundle"); }
        }
        
        //Web bundle
        [ParseFieldName("webBundle")]
        public ParseFile WebBundle
        {
            get { return GetProperty<ParseFile>("WebBundle"); }
            set { SetProperty<ParseFile>(value, "WebBundle"); }
        }
    }
}
