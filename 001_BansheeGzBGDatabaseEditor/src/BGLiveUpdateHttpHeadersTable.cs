/*
 * Edits a live-update URL's HTTP headers as table rows; adding appends a header named NewHeader
 * with an empty value, and deleting removes that header from the URL.
 */
using BansheeGz.BGDatabase;
using UnityEngine;
using HttpHeader = BansheeGz.BGDatabase.BGLiveUpdateUrl.HttpHeader;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGLiveUpdateHttpHeadersTable : BGLiveUpdateParametersTableA<HttpHeader>
    {
        public BGLiveUpdateHttpHeadersTable(BGLiveUpdateUrl url) : base("Http headers", url)
        {
            Provider = () => url.HttpHeaders;
            OnAdd = () => url.AddHttpHeader("NewHeader", "");
        }
        protected override void OnDelete(HttpHeader obj)
        {
            url.RemoveHttpHeader(obj);
        }
    }
}
