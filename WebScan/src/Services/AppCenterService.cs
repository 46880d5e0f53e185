/*
 * Passes a user id straight to the App Center SDK's static SetUserId.
 */
using Microsoft.AppCenter;
using WebScan.Services.Interfaces;

namespace WebScan.Services
{
    public class AppCenterService : IAppCenterService
    {
        public void SetUserId(string userId)
        {
            AppCenter.SetUserId(userId);
        }
    }
}
