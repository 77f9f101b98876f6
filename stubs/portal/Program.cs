// Stand-in for the members' portal server: the login page, the mobile API and one short page for each web app
// area and web page, on the routes of the shared MobileUrlRegistry, answering the shared JSend DTOs.
using System.Net;
using System.Text.Json;
using obtavia.shared;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using obtavia.shared.MobileAppRelated.WebPageInputModels;
using obtavia.shared.Settings;

const string SessionCookie = "ObtaViaSession";

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();

var data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(app.Configuration["members"] ?? Path.Combine(AppContext.BaseDirectory, "members.json")),
    new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
var registry = new MobileUrlRegistry(new PortalAddress(new Uri((app.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';')[0].TrimEnd('/') + "/")));
// Sessions, one-time sign-in tokens and visit tokens live only in memory and are lost when the
// portal restarts; only long-term tokens are also written to the tokens file.
var signInTokens = new Dictionary<string, (Member Member, bool LongTerm)>();
var sessions = new Dictionary<string, Member>();
var visitTokens = new Dictionary<Guid, Member>();
var gate = new object();

// Long-term tokens (biometric log-in) outlive a restart of the portal, as on the real one.
var tokensFile = app.Configuration["tokens"] ?? Path.Combine(Path.GetTempPath(), "obtavia-portal-tokens.json");
var longTermTokens = File.Exists(tokensFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(tokensFile))! : new();
foreach (var (token, email) in longTermTokens)
    signInTokens[token] = (data.Members.Single(m => m.Email == email), true);

string path(object inputModel) => registry.UriFor(inputModel, HttpRequestType.Post).AbsolutePath;

Member? memberOf(HttpContext context)
{
    lock (gate)
        return context.Request.Cookies.TryGetValue(SessionCookie, out var id) && sessions.TryGetValue(id, out var member) ? member : null;
}

IResult answer<T>(HttpContext context, string what, T value)
{
    context.Items["answer"] = what;
    return Results.Json(new JSend_v2<T> { Data = value });
}

// An API call that needs a signed-in member.
IResult api<T>(HttpContext context, string what, Func<Member, T> value)
{
    if (memberOf(context) is not { } member)
    {
        context.Response.Headers[Constants.IsNotAuthenticatedRedirectCustomHeader] = "true";
        context.Items["answer"] = "not authenticated";
        return Results.StatusCode(401);
    }
    return answer(context, what, value(member));
}

IResult html(HttpContext context, string title, string body)
{
    context.Items["answer"] = title;
    return Results.Content($"<html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html");
}

IResult loginPage(HttpContext context, string error) => html(context, "Log In",
    $"{error}<form method=\"post\" action=\"{path(new WebLoginInputModel())}\"><input name=\"email\" value=\"\"><input name=\"password\" type=\"password\" value=\"\"></form>"
    + $"<a href=\"{path(new ForgotPasswordInputModel())}\">Forgot password</a> <a href=\"{path(new ForgotEmailAddressInputModel())}\">Forgot e-mail</a>");

// Every answer is one line on the console.
app.Use(async (context, next) =>
{
    var member = memberOf(context)?.Email ?? "-";
    await next();
    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} member={member} -> {context.Response.StatusCode} {context.Items["answer"]}");
});

app.MapGet(path(new WebLoginInputModel()), (HttpContext context) => loginPage(context, ""));

app.MapPost(path(new WebLoginInputModel()), async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    var member = data.Members.FirstOrDefault(m => string.Equals(m.Email, form["email"], StringComparison.OrdinalIgnoreCase) && m.Password == form["password"]);
    if (member is null)
        return loginPage(context, "<p>The e-mail or password is incorrect.</p>");

    var token = Guid.NewGuid().ToString("N");
    var longTerm = context.Request.Cookies[Constants.IsLTTName] == true.ToString();
    lock (gate)
    {
        signInTokens[token] = (member, longTerm);
        if (longTerm)
        {
            longTermTokens[token] = member.Email;
            File.WriteAllText(tokensFile, JsonSerializer.Serialize(longTermTokens));
        }
    }
    context.Items["answer"] = $"token for {member.Email}{(longTerm ? " (long-term)" : "")}";
    return Results.Redirect($"{Constants.DORVODORMobileScheme}://login?{Constants.DORVODORMobileAuthTokenName}={token}");
});

app.MapGet(path(new SignIn_v6()), (HttpContext context, string? token) =>
{
    (Member Member, bool LongTerm) signIn;
    lock (gate)
    {
        if (token is null || !signInTokens.TryGetValue(token, out signIn))
        {
            context.Items["answer"] = "refused token";
            return Results.Json(new JSend_v2<SignIn_v4Response> { ValidationErrors = [new ValidationError { Field = "Token", Message = "Your sign-in has expired. Please log in with your password." }] });
        }
        // A short-term token works once: it is removed on first use, while a long-term token stays
        // and can open any number of sessions.
        if (!signIn.LongTerm)
            signInTokens.Remove(token);
        var session = Guid.NewGuid().ToString("N");
        sessions[session] = signIn.Member;
        context.Response.Cookies.Append(SessionCookie, session);
    }
    return answer(context, $"session for {signIn.Member.Email}", new SignIn_v4Response { ServerUserAccountId = signIn.Member.ServerUserAccountId });
});

app.MapGet(path(new MobileAppVersionSupported()), (HttpContext context) => answer(context, "oldest supported versions", data.OldestSupported));

app.MapGet(path(new AppAccess_v9()), (HttpContext context) =>
    api(context, "app access", member => new AppAccessResponse_v9 { AppAccess = [member.Apps] }));

app.MapGet(path(new IdCardApplicationDocumentIds()), (HttpContext context) =>
    api(context, "id cards", member => new IdCardApplicationDocumentIdsResponse { Dtos = member.IdCards }));

app.MapGet(path(new DocumentExtensionDownload()), (HttpContext context, string fileName) =>
{
    if (memberOf(context) is null)
        return api<object?>(context, "", _ => null);
    context.Items["answer"] = $"file {fileName}";
    // The bytes are fixed: every name ending in .pdf gets the same small PDF and every other name
    // the same image, whatever Id is asked for.
    return fileName.EndsWith(".pdf")
        ? Results.File("%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj 2 0 obj<</Type/Pages/Kids[]/Count 0>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n"u8.ToArray(), "application/pdf", fileName)
        : Results.File(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="), "image/png", fileName);
});

foreach (var tokenCall in new object[] { new PushNotificationTokenAddNew(), new PushNotificationTokenUpdate() })
{
    app.MapPost(path(tokenCall), async (HttpContext context) =>
    {
        var posted = await context.Request.ReadFromJsonAsync<JsonElement>();
        // The posted token is only logged, not stored.
        return api(context, $"push token {posted.GetProperty("pushNotificationNewToken")} on {posted.GetProperty("platform")}", _ => new object());
    });
}

app.MapPost(path(new Logout()), (HttpContext context) => api(context, "logged out", member =>
{
    lock (gate)
        sessions.Remove(context.Request.Cookies[SessionCookie]!);
    return new LogoutResponse();
}));

app.MapGet(path(new VisitFullWebsiteTokenRequest()), (HttpContext context) => api(context, "visit token", member =>
{
    var token = Guid.NewGuid();
    lock (gate)
        visitTokens[token] = member;
    return new VisitFullWebsiteTokenRequestResponse { Token = token };
}));

app.MapGet(path(new VisitFullWebsiteRequestInputModel()), (HttpContext context, Guid token, string url) =>
{
    lock (gate)
    {
        // A visit token is removed on its first use, so a second visit with the same token goes to
        // the log-in page.
        var known = visitTokens.Remove(token, out var member);
        context.Items["answer"] = known ? $"full website for {member!.Email}" : "refused token";
        return Results.Redirect(known ? url : path(new WebLoginInputModel()));
    }
});

// Public web pages.
foreach (var page in new object[] { new ForgotPasswordInputModel(), new ForgotEmailAddressInputModel(), new PrivacyPolicyInputModel() })
    app.MapGet(path(page), (HttpContext context) => html(context, titleOf(page), $"<a href=\"{path(new WebLoginInputModel())}\">Back to log in</a>"));

// The web app areas: the member's page, with links that exercise the app's routing. Deeper pages of an area
// and pages the registry doesn't know answer the same way.
var areas = new object[]
{
    new MyDashboardInputModel(), new MyAccountHomeInputModel(), new MyMessagesHomeInputModel(), new ContactUsInputModel(),
    new MyBenefitsHomeInputModel(), new MyClaimsHomeInputModel(), new MyWorkHistoryHomeInputModel(), new MyAccountBalancesHomeInputModel(),
    new PriceTransparencyInputModel(), new MyRetirementHomeInputModel(), new SupportCaseInputModel()
};
async Task<IResult> areaPage(HttpContext context, string title)
{
    // A path ending in /broken aborts the connection and one ending in /slow waits 30 seconds
    // before answering.
    if (context.Request.Path.Value!.EndsWith("/broken"))
        context.Abort();
    if (context.Request.Path.Value!.EndsWith("/slow"))
        await Task.Delay(TimeSpan.FromSeconds(30));
    if (memberOf(context) is not { } member)
    {
        context.Items["answer"] = "redirect to log in";
        return Results.Redirect(path(new WebLoginInputModel()));
    }
    var here = context.Request.Path.Value!.TrimEnd('/');
    var other = path(context.Request.Path.StartsWithSegments(path(new MyMessagesHomeInputModel())) ? new MyClaimsHomeInputModel() : new MyMessagesHomeInputModel());
    var links = new (string Text, string Href)[]
    {
        ("Go to another area", other),
        ("Details", $"{here}/details?ShouldShowMobileBackButton=true"),
        ("Slow page", $"{here}/slow"),
        ("Broken page", $"{here}/broken"),
        ("Plan summary PDF", $"{path(new DocumentExtensionDownload())}?Id={Guid.Empty}&DocumentExtensionId={Guid.Empty}&FileName=Plan%20Summary.pdf"),
        ("Example.org", "https://example.org/"),
        ("Saved ID cards", path(new SavedIdCardsPageInputModel())),
        ("Annual statement", "/reports/annual-statement"),
    };
    return html(context, title, $"<p>Welcome, {WebUtility.HtmlEncode(member.Name)}</p>" + string.Concat(links.Select(l => $"<a href=\"{l.Href}\">{l.Text}</a> ")));
}
foreach (var area in areas)
    app.MapGet(path(area), (Func<HttpContext, Task<IResult>>)(context => areaPage(context, titleOf(area))));
// Any path with no route answers as an area page titled by the path, so /reports/annual-statement
// gets the title reports/annual-statement.
app.MapFallback((Func<HttpContext, Task<IResult>>)(context => areaPage(context, context.Request.Path.Value!.Trim('/'))));

app.Run();

// For example MyMessagesHomeInputModel gives MyMessages and ForgotPasswordInputModel gives
// ForgotPassword.
static string titleOf(object inputModel) => inputModel.GetType().Name.Replace("HomeInputModel", "").Replace("InputModel", "");

/// <summary>The portal's own address, which the registry's routes are built on.</summary>
record PortalAddress(Uri BaseObtaViaUriValue) : IBaseObtaViaUri;

record Member(string Email, string Password, string Name, Guid ServerUserAccountId, AppDetail_v9 Apps, List<IdCardApplicationDocumentIdsResponse.Dto> IdCards);

record PortalData(MobileAppVersionSupportedResponse OldestSupported, List<Member> Members);
