/*
 * Edits a live-update URL's HTTP parameters as table rows; adding appends a parameter named
 * NewParam with an empty value, and deleting removes that parameter from the URL.
 */
using BansheeGz.BGDatabase;
using UnityEngine;
using HttpParameter = BansheeGz.BGDatabase.BGLiveUpdateUrl.HttpParameter;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGLiveUpdateHttpParametersTable : BGLiveUpdateParametersTableA<HttpParameter>
    {
        public BGLiveUpdateHttpParametersTable(BGLiveUpdateUrl url) : base("Http parameters", url)
        {
            Provider = () => url.HttpParameters;
            OnAdd = () => url.AddHttpParameter("NewParam", "");
        }

        protected override void OnDelete(HttpParameter obj)
        {
            url.RemoveHttpParameter(obj);
        }
    }
}
