/*
 * Creates an organization via the admin API and resolves the promise with it.
 */
using RSG;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;

namespace AlreNor.Services.GamingCloud
{
    public static class OrganizationController
    {
        public static IPromise<Organization> Create(string name, string slug)
        {
            JSONObject param = new JSONObject();
            param.Add("name", name);
            param.Add("slug", slug);
            return RequestHandler.PostAsAdmin("/admin/organization/create", param).Then((response) =>
            {
                // On success, the cached member application and organization lists are dropped so
                // they get fetched anew. The result is built from the sent name and slug, not from
                // the response, so its application list is empty.
                DataCache.RemoveOne("MEMBER_APPLICATIONS");
                DataCache.RemoveOne("MEMBER_ORGANIZATIONS");
                Organization org = new Organization();
                org.Init(param);
                return org;
            });
        }
    }
}
