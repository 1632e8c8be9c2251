/*
 * Talks to a remote HTTP API whose base address comes from application settings. One method posts
 * login data and reads an access token from the JSON reply, another sends that token as a Bearer
 * header to a logout endpoint, and a third posts the app version and decides whether to update.
 * Each call creates and disposes its own HttpClient and reads replies through JObject rather than
 * typed models. Network errors show a message box and other exceptions are only written to the
 * console, so callers get null or false instead of an exception. The version check opens modal
 * ConfirmWindow dialogs, so it has to run on the WPF UI thread.
 */
using BelmeNia.Wpf.Model;
using BelmeNia.Wpf.UserControls;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace BelmeNia.Wpf.Helper
{
    internal class APIHelper
    {
        /// <summary>
        /// A static initializer runs once when the class is first used, so later changes to
        /// MyProxy.Version are not seen here.
        /// </summary>
        private static string version = MyProxy.Version;
        /// <summary>
        /// Shared by every instance: the Yes handler in the version check sets it, and the check
        /// returns it after the modal dialog closes.
        /// </summary>
        private static bool _isChoiceResult = false;

        /// <summary>
        /// Returns the string at Result.AccessToken on success, or null when the request fails or
        /// the reply does not have that shape.
        /// </summary>
        public async Task<string?> LoginAndGetTokenAsync()
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var loginData = new
                    {
                        username = "YOUR_USERNAME",
                        password = "YOUR_PASSWORD",
                        api = "YOUR_API_ID"
                    };

                    var loginResponse = await client.PostAsJsonAsync(Properties.Settings.Default.ApiUrl + "/api/auth/login", loginData);

                    // A non-2xx status becomes an HttpRequestException, which the first catch
                    // shows to the user.
                    loginResponse.EnsureSuccessStatusCode();

                    // 解析 Token
                    var responseBody = await loginResponse.Content.ReadAsStringAsync();
                    var jsonObject = JObject.Parse(responseBody);

                    // Expects a body like {"Result":{"AccessToken":...}}; a missing key throws,
                    // lands in the general catch and the method returns null.
                    return jsonObject["Result"]["AccessToken"].ToString();
                }
                catch (HttpRequestException ex)
                {
                    MessageBox.Show($"網路請求錯誤: {ex.Message}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"其他錯誤: {ex.Message}");
                }
            }
            return null;
        }

        /// <summary>
        /// Callers cannot await this method, and the response status is not inspected, so only a
        /// thrown exception produces a message.
        /// </summary>
        public async void LogOut(string token)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                    await client.GetAsync(Properties.Settings.Default.ApiUrl + "/api/auth/logout");
                }
                catch (HttpRequestException ex)
                {
                    MessageBox.Show($"網路請求錯誤: {ex.Message}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"其他錯誤: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// 查詢是否需更新
        /// </summary>
        /// <param name="token">登入取得的Token</param>
        /// <param name="isCheckCommand">是否人員按鈕觸發</param>
        /// <returns></returns>
        public async Task<bool> QueryVersionAsync(string token, bool isCheckCommand)
        {
            using var client = new HttpClient();
            // Returns true when the server demands an update, or when an optional update is
            // offered and the user clicks Yes; returns false when already current, when the user
            // declines, and after any caught error.
            try
            {
                //查詢版本
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                var versionData = new { ProjectName = "SylaTo-Read", VersionNo = version };
                var versionResponse = await client.PostAsJsonAsync(Properties.Settings.Default.ApiUrl + "/api/setting/version", versionData);
                versionResponse.EnsureSuccessStatusCode();
                var responseBody = await versionResponse.Content.ReadAsStringAsync();
                var jsonObject = JObject.Parse(responseBody);
                bool isUpdate = Convert.ToBoolean(jsonObject["Result"]["Update"]);
                bool isForceUpdate = Convert.ToBoolean(jsonObject["Result"]["ForceUpdate"]);
                string recentVersion = jsonObject["Result"]["Version"].ToString();

                // A forced update returns true at once without asking the user and takes
                // precedence over the optional Update flag.
                if (isForceUpdate)
                {
                    return true;
                }

                // Title and Content are written to the ConfirmModal held by the app-wide "proxy"
                // resource before the window is created.
                if (isUpdate)
                {
                    ((MyProxy)Application.Current.Resources["proxy"]).ConfirmModal.Title = "軟體更新";
                    ((MyProxy)Application.Current.Resources["proxy"]).ConfirmModal.Content = $"當前最新版本為 {recentVersion}，是否更新?";
                    
                    // Reset so that clicking No or closing the window leaves false, not a result
                    // left over from an earlier check.
                    _isChoiceResult = false;
                    var myOwnedDialog = new ConfirmWindow();

                    // 事件
                    myOwnedDialog.YesBtn.Click += (object sender, RoutedEventArgs e) =>
                    {
                        _isChoiceResult = true;
                        myOwnedDialog.Close();
                    };

                    // 子視窗設置為頂層顯示
                    myOwnedDialog.Topmost = true;
                    // 開啟子視窗
                    myOwnedDialog.ShowDialog();

                    // ShowDialog blocks until the window closes, so this read already reflects the
                    // user's click.
                    return _isChoiceResult;
                }
                else
                {
                    // Only a check started by the user gets an up-to-date notice, with the No
                    // button hidden; an automatic check stays silent.
                    if (isCheckCommand)
                    {
                        ((MyProxy)Application.Current.Resources["proxy"]).ConfirmModal.Title = "已是最新版本";
                        ((MyProxy)Application.Current.Resources["proxy"]).ConfirmModal.Content = $"目前為最新版本 {recentVersion}，不需更新!";

                        var myOwnedDialog = new ConfirmWindow();
                        myOwnedDialog.Topmost = true;
                        myOwnedDialog.NoBtn.Visibility = Visibility.Collapsed;
                        myOwnedDialog.YesBtn.Click += (object sender, RoutedEventArgs e) =>
                        {
                            myOwnedDialog.Close();
                        };
                        myOwnedDialog.YesBtn.Content = "確定";

                        myOwnedDialog.ShowDialog();
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                MessageBox.Show($"網路請求錯誤，無法判斷更新: {ex.Message}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"其他錯誤: {ex.Message}");
            }

            // Reached after the up-to-date branch and after either catch.
            return false;
        }
    }
}
