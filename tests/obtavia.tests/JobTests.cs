/*
 * Drives the whole app as a user would, a few commands at a time. Each test instance creates a
 * fresh portal process on its own port and temporary folder, then starts phone processes whose
 * storage lives in that folder, types commands, and checks the printed screens, the portal log and
 * the files left in storage. Starting a second phone with the same name reuses that storage, which
 * is how several tests check what survives a restart. Dispose stops the portal and deletes the
 * folder. Since xUnit builds a new instance per test, no test sees another's data.
 */
namespace obtavia.tests;

/// <summary>
/// One test for each job, run as its user would: the app started from MainApplication on the phone stand-in,
/// against the portal stand-in.
/// </summary>
public sealed class JobTests : IDisposable
{
    /// <summary>
    /// The initializer starts the portal process and blocks until its login page answers, so every
    /// test begins with a running portal.
    /// </summary>
    readonly Portal portal = new();

    /// <summary>
    /// Resolves a path inside the storage of the phone started with the default name "phone". It
    /// does not point at phones started under other names.
    /// </summary>
    string data(string path) => Path.Combine(portal.Folder, "phone", path);

    /// <summary>A phone with storage granted, signed in once with biometrics chosen, then quit.</summary>
    void enrolBiometrics()
    {
        // The using disposes the phone at the end of the method, which sends quit. The stored
        // token and the biometric choice are then on disk for the next phone with the same name.
        using var phone = portal.Phone();
        // Switching biometrics on raises a confirmation alert. It is confirmed before signing in
        // so that the token handed over at sign-in is kept for fingerprint log in.
        phone.Do("permission grant", "switch on", "answer Confirm");
        phone.SignIn();
    }

    /// <summary>
    /// The first start has neither a storage grant nor saved cards. The second start on the same
    /// storage must not ask for storage again, and must show the ID card button because the first
    /// sign-in downloaded cards.
    /// </summary>
    [Fact]
    public void Start_shows_the_log_in_screen_asks_for_storage_once_and_the_id_card_button_only_with_saved_cards()
    {
        using (var phone = portal.Phone())
        {
            Assert.Contains("== Log In\ntoolbar: [About Us]\nbutton: Log In", phone.Screen);
            Assert.Contains("label: 1.0.0", phone.Screen);
            Assert.Contains("permission: Allow access", phone.Screen);
            // This build must not start the analytics library; the release-build test below checks
            // that it does there.
            Assert.DoesNotContain("AppCenter", phone.Screen);
            // Granting storage alone must not show the ID card button, because no card has been
            // downloaded yet.
            Assert.DoesNotContain("View ID Card", phone.Do("permission grant"));
            phone.SignIn();
        }
        using (var phone = portal.Phone())
        {
            Assert.DoesNotContain("permission:", phone.Screen);
            Assert.Contains("button: View ID Card", phone.Screen);
        }
    }

    [Fact]
    public void Sign_in_checks_the_version_and_opens_the_portal_login_where_a_wrong_password_stays_with_its_error()
    {
        using var phone = portal.Phone();
        Assert.Contains($"web: {portal.Url}default/login (Log In)", phone.Do("permission grant", "tap Log In"));
        // Tapping Log In runs the version check before opening the web login. The member column is
        // "-" because nobody is signed in yet.
        portal.Logged("GET /api/mobile-app-version-supported_v2 member=- -> 200");
        // A wrong password keeps the web login page on screen with the portal's error, instead of
        // leaving it.
        var wrong = phone.Do("submit email=maria@example.org password=wrong");
        Assert.Contains("The e-mail or password is incorrect.", wrong);
        Assert.Contains($"web: {portal.Url}default/login", wrong);
    }

    [Fact]
    public void The_token_hand_off_signs_in_downloads_the_id_cards_and_opens_the_dashboard()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant");
        // SignIn taps Log In and submits the form. The portal then hands a token back to the app,
        // which signs in, downloads the cards and opens the dashboard.
        var dashboard = phone.SignIn();
        Assert.Contains($"web: {portal.Url} (MyDashboard)", dashboard);
        Assert.Contains("Welcome, Maria Lopez", dashboard);
        Assert.Contains("flyout: My Dashboard", dashboard);
        // Order() makes the comparison independent of the order in which the file system lists the
        // files.
        Assert.Equal(new[] { "Dental Card.png", "Medical Card.png" }, Directory.GetFiles(data("files/IdCards")).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void Biometric_log_in_uses_the_stored_token_and_each_failure_shows_its_alert_and_the_password_log_in()
    {
        enrolBiometrics();
        // Each pair is a fingerprint answer and the alert text it must produce. Cancel has no
        // alert and goes straight back to the log in screen.
        foreach (var (answer, alert) in new[] { ("fail", "authentication failed"), ("toomany", "tried too many times"), ("fallback", "requested to enter your password"), ("cancel", null) })
        {
            // Each pass starts a new phone on the same storage. A failed attempt must therefore
            // leave the stored token and the switch intact for the next pass.
            using var phone = portal.Phone();
            Assert.Contains("label: use password instead", phone.Screen);
            Assert.Contains("finger: DORVODOR Portal Authentication", phone.Do("tap Log In"));
            var after = phone.Do($"finger {answer}");
            if (alert is null)
            {
                Assert.DoesNotContain("alert:", after);
                Assert.Contains("button: Log In", after);
                continue;
            }
            Assert.Contains(alert, after);
            // After the alert is dismissed, the password log in button shows with the switch still
            // on, so a failure does not clear the biometric choice.
            Assert.Contains("button: Log In\nswitch: on", phone.Do("answer Ok"));
        }
        // A successful fingerprint after all four failures shows that the stored token was never
        // lost.
        using (var phone = portal.Phone())
            Assert.Contains($"web: {portal.Url} (MyDashboard)", phone.Do("tap Log In", "finger ok"));
    }

    [Fact]
    public void The_biometric_switch_asks_to_confirm_and_switching_it_off_deletes_the_stored_token()
    {
        using (var phone = portal.Phone())
        {
            Assert.Contains("alert: Biometrics Confirm", phone.Do("permission grant", "switch on"));
            // Declining the confirmation leaves the switch off.
            Assert.Contains("switch: off", phone.Do("answer Decline"));
            Assert.Contains("switch: on", phone.Do("switch on", "answer Confirm"));
            phone.SignIn();
        }
        // The token is written to keystore.json only after signing in with the switch confirmed
        // on.
        Assert.Contains("aToken", File.ReadAllText(data("keystore.json")));
        using (var phone = portal.Phone())
            Assert.Contains("switch: off", phone.Do("tap Log In", "finger fail", "answer Ok", "switch off"));
        Assert.DoesNotContain("aToken", File.ReadAllText(data("keystore.json")));
        // Once the token is gone, the log in screen no longer offers the password fallback label.
        using (var phone = portal.Phone())
            Assert.DoesNotContain("use password instead", phone.Screen);
    }

    [Fact]
    public void Use_password_instead_clears_the_biometric_choice_and_opens_the_web_login()
    {
        enrolBiometrics();
        using var phone = portal.Phone();
        Assert.Contains($"web: {portal.Url}default/login", phone.Do("tap use password instead"));
        // The choice is kept as a property of the account document, so the check reads that file
        // rather than the screen.
        Assert.Contains("\"isFingerprintEnabled\":false", File.ReadAllText(data("files/documents/UserAccount.json")));
    }

    [Fact]
    public void An_app_older_than_the_oldest_supported_version_is_sent_to_the_store()
    {
        // A second portal with its own folder and port. Its members file names 9.0.0 as the oldest
        // supported version, which is above the app's 1.0.0 label, so the version check fails.
        using var outdated = new Portal("9.0.0");
        using var phone = outdated.Phone();
        Assert.Contains("alert: App out of date", phone.Do("permission grant", "tap Log In"));
        var store = phone.Do("answer GO TO STORE");
        Assert.Contains("phone: opened https://play.google.com/store/apps/details?id=obtavia.mobile", store);
        // After sending the user to the store page, the app stays on the log in screen.
        Assert.Contains("== Log In", store);
    }

    [Fact]
    public void About_us_opens_the_map_the_dialer_app_support_and_the_privacy_policy()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant", "tap About Us");
        Assert.Contains("phone: map opened at 100 Example Drive, Ste 100, Phoenix, AZ 85000", phone.Do("tap OPEN MAP"));
        Assert.Contains("phone: dialer opened with 602-555-0101", phone.Do("tap 602-555-0101"));
        // The trailing newline pins App Support to the portal root itself, so that a longer path
        // under it would not pass.
        Assert.Contains($"phone: browser opened at {portal.Url}\n", phone.Do("tap App Support"));
        Assert.Contains($"phone: browser opened at {portal.Url}default/privacy-policy", phone.Do("tap Privacy Policy"));
    }

    [Fact]
    public void The_flyout_lists_id_cards_each_app_the_member_may_use_and_logout()
    {
        // Separate storage names keep the two members' sessions apart. Their flyouts differ by
        // which apps each member may use.
        using (var phone = portal.Phone("maria"))
            Assert.Contains("flyout: My Dashboard | View ID Card | Contact Us via Secure Message | My Account | My Messages | My Benefits | My Claims | My Work History | My Account Balances | My Retirement | Logout\n",
                phone.Do("permission grant", "tap Log In", "submit email=maria@example.org password=Summer-2026"));
        using (var phone = portal.Phone("sam"))
        {
            var dashboard = phone.Do("permission grant", "tap Log In", "submit email=sam@example.org password=Winter-2026");
            Assert.Contains("flyout: My Dashboard | My Account | My Messages | Logout\n", dashboard);
            // On the second member's dashboard, the full website button is checked along with the
            // shorter flyout.
            Assert.Contains("button: Visit Full Website", dashboard);
        }
    }

    [Fact]
    public void Web_view_links_are_routed_to_the_flyout_the_browser_a_download_or_the_page_itself()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant");
        phone.SignIn();
        phone.Do("tap My Claims");
        var details = phone.Do("link Details");
        // A details link stays inside the web view. It adds a Back toolbar and a query flag that
        // tells the page to show its own back button.
        Assert.Contains($"toolbar: [Back]\nweb: {portal.Url}my-claims/mobile/details?ShouldShowMobileBackButton=true", details);
        var claims = phone.Do("tap Back");
        Assert.Contains($"web: {portal.Url}my-claims/mobile (MyClaims)", claims);
        // Back returns to the area's home page and removes the toolbar again.
        Assert.DoesNotContain("[Back]", claims);
        // A link into another area switches the flyout page, not just the web content.
        Assert.Contains($"web: {portal.Url}my-messages/mobile (MyMessages)", phone.Do("link Go to another area"));
        // The device back command from a details page also returns to that area's home.
        Assert.Contains($"web: {portal.Url}my-messages/mobile (MyMessages)", phone.Do("link Details", "back"));
        Assert.Contains("phone: browser opened at https://example.org/", phone.Do("link Example.org"));
        // The same external link tapped again at once opens nothing.
        Assert.DoesNotContain("phone:", phone.Do("link Example.org"));
        // After the wait 5 command, the same link opens the browser again, so repeated external
        // opens are held back only for a while.
        Assert.Contains("phone: browser opened at https://example.org/", phone.Do("wait 5", "link Example.org"));
        // A link the mobile pages do not handle goes to the browser through visit-full-website
        // with a token. The target address is escaped into the Url value, as the next line checks.
        Assert.Contains($"phone: browser opened at {portal.Url}default/mobile/visit-full-website?Token=", phone.Do("link Annual statement"));
        Assert.Contains("Url=http%3A%2F%2F127.0.0.1", phone.Screen);
        // A document link is downloaded into the cache Downloads folder of the phone's storage and
        // opened as a file.
        Assert.Contains("phone: file opened: " + data("cache/Downloads/Plan Summary.pdf"), phone.Do("link Plan summary PDF"));
        // A slow page shows a waiting overlay, and a failing one shows an alert.
        Assert.Contains("HUD: Please wait", phone.Do("link Slow page"));
        Assert.Contains("alert: Request Failed", phone.Do("link Broken page"));
        // The failure alert must be answered before the link to saved cards opens the native ID
        // card page.
        Assert.Contains("== ID Card", phone.Do("answer OK", "link Saved ID cards"));
    }

    [Fact]
    public void Saved_id_cards_are_listed_and_shared()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant");
        phone.SignIn();
        var cards = phone.Do("tap View ID Card");
        // The expected list has the toolbar's Share button first, then the Dental card before the
        // Medical card.
        Assert.Contains("== ID Card\ntoolbar: [Share]\nlabel: Dental Card\nlabel: Medical Card", cards);
        var shared = phone.Do("tap Share");
        Assert.Contains("phone: share sheet:", shared);
        Assert.Contains("Dental Card.png", shared);
        Assert.Contains("Medical Card.png", shared);
    }

    [Fact]
    public void Logout_returns_to_the_log_in_screen_and_ends_the_session_at_the_portal()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant");
        phone.SignIn();
        Assert.Contains("== Log In", phone.Do("tap Logout"));
        // This portal log line shows that the logout request reached the portal with the signed-in
        // member.
        portal.Logged("POST /default/mobile/logout_v2 member=maria@example.org -> 200 logged out");
    }

    [Fact]
    public void Visit_full_website_opens_the_browser_through_a_one_use_token_at_the_portal_home()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant");
        phone.SignIn();
        // Takes the single line announcing the browser and cuts the address after its prefix.
        // Single fails if there is no such line or more than one.
        var opened = phone.Do("tap Visit Full Website").Split('\n').Single(l => l.StartsWith("phone: browser opened at "))["phone: browser opened at ".Length..];
        // Redirects are off so that each response's Location header can be read directly.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        Assert.Equal(portal.Url, browser.GetAsync(opened).Result.Headers.Location!.ToString());
        // The first use of the address leads to the portal home and the second to the login page,
        // so the token works only once.
        Assert.Equal("/default/login", browser.GetAsync(opened).Result.Headers.Location!.ToString());
    }

    [Fact]
    public void A_push_token_is_posted_at_the_next_log_in_and_a_tapped_notification_opens_my_messages()
    {
        using var phone = portal.Phone();
        // The push token is set while signed out; the portal is expected to receive it at the
        // following log in.
        phone.Do("permission grant", "push-token tok-1");
        phone.SignIn();
        portal.Logged("push token tok-1 on Android");
        // A push is given as title, body and command separated by bars, and the phone lists it as
        // a numbered notification.
        Assert.Contains("notification 1: New message - Hello", phone.Do("push New message|Hello|newMessageCommand"));
        Assert.Contains($"web: {portal.Url}my-messages/mobile (MyMessages)", phone.Do("open-notification 1"));
        phone.Do("tap Logout", "push New message|Again|newMessageCommand");
        // Opening a notification while signed out lands on the log in screen. Signing in
        // afterwards still opens My Messages, so the command is kept across the sign-in.
        Assert.Contains("== Log In", phone.Do("open-notification 1"));
        Assert.Contains($"web: {portal.Url}my-messages/mobile (MyMessages)", phone.SignIn());
        // Exactly one push token line is expected in the portal log, although the test signed in
        // twice.
        Assert.Single(portal.Log.Split('\n'), l => l.Contains("push token"));
    }

    [Fact]
    public void A_session_asleep_past_the_timeout_or_refused_by_the_portal_returns_to_the_log_in_screen()
    {
        using var phone = portal.Phone();
        phone.Do("permission grant");
        phone.SignIn();
        Assert.Contains("(MyDashboard)", phone.Do("sleep", "resume 14.9"));
        // Resuming after 14.9 keeps the dashboard while 15.1 returns to log in, so the timeout
        // falls between those two values.
        Assert.Contains("== Log In", phone.Do("sleep", "resume 15.1"));
        phone.SignIn();
        portal.Stop();
        // Restarting the portal drops its sessions, so the app's next request is refused.
        portal.Start();
        Assert.Contains("== Log In", phone.Do("tap Visit Full Website"));
        // The app returns to log in, and the portal logs that the request was not authenticated.
        portal.Logged("not authenticated");
    }

    [Fact]
    public void Storage_left_unanswered_or_refused_asks_again_and_refused_for_good_shows_app_permissions()
    {
        // Five starts on one storage. Closing without answering, or denying once, makes the next
        // start ask again. Answering never makes the next start show the App Permissions Denied
        // page with no prompt.
        using (var phone = portal.Phone())
            Assert.Contains("permission: Allow access", phone.Screen);
        using (var phone = portal.Phone())
            phone.Do("permission deny");
        using (var phone = portal.Phone())
            Assert.Contains("permission: Allow access", phone.Screen);
        using (var phone = portal.Phone())
            phone.Do("permission never");
        using (var phone = portal.Phone())
        {
            Assert.Contains("== App Permissions Denied", phone.Screen);
            Assert.DoesNotContain("permission:", phone.Screen);
        }
    }

    [Fact]
    public void A_release_build_starts_app_center_and_logs_through_it()
    {
        // Builds the device in Release first, because the phone runs the prebuilt program from
        // that configuration's output folder.
        using (var build = Portal.dotnet("build", "stubs/device/device.csproj -c Release -nologo -v q"))
        {
            // Draining the redirected output keeps the build from blocking on a full pipe before
            // WaitForExit returns.
            build.StandardOutput.ReadToEnd();
            build.WaitForExit();
            Assert.Equal(0, build.ExitCode);
        }
        // The phone runs the Release device build against the same portal.
        using var phone = portal.Phone(configuration: "Release");
        Assert.Contains("phone: AppCenter started with Analytics, Crashes", phone.Screen);
        Assert.Contains("phone: AppCenter event Information: obtavia.mobile.App -- App Started", phone.Screen);
    }

    /// <summary>
    /// Stops the portal process and deletes its folder, including every phone's storage.
    /// </summary>
    public void Dispose() => portal.Dispose();
}
