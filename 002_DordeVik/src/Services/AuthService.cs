/*
 * Handles sign-in, registration, sign-out and access-token refresh against the server, keeping the
 * session in memory and a JSON copy in SecureStorage. InitializeAsync restores that copy, and
 * login and registration save the server's reply. GetAccessTokenAsync refreshes the token near
 * expiry under a lock before callers use it, for example through GetAuthenticatedHttpClientAsync.
 * Login, registration and sign-out are reported through AuthenticationStateChanged.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using CaltaLix.Dtos;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DordeVik.Services;

/// <summary>
/// Авторизация на сервере: вход, регистрация, обновление и хранение токенов
/// </summary>
public class AuthService
{
    private const string SecureStorageSessionKey = "auth_session";
    // The access token is refreshed this long before it expires.
    private static readonly TimeSpan ExpiryMargin = TimeSpan.FromSeconds(30);

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<AuthService> _logger;
    private readonly SemaphoreSlim _refreshLock = new(1, 1);
    /// <summary>
    /// Null means signed out.
    /// </summary>
    private AuthResponseDto? _session;
    private DateTimeOffset _accessTokenExpiresAt;
    private bool _isInitialized;

    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event EventHandler<bool> AuthenticationStateChanged = (s, e) => { };

    public AuthService(IHttpClientFactory httpClientFactory, LoggingService loggingService)
    {
        _httpClientFactory = httpClientFactory;
        _logger = loggingService.CreateLogger<AuthService>();
    }

    public bool IsAuthenticated => _session != null;
    public int? UserId => _session?.UserId;
    public string? UserEmail => _session?.Email;
    public string? UserName => _session == null ? null : $"{_session.FirstName} {_session.LastName}".Trim();

    /// <summary>
    /// Restores the saved session once; later calls keep the session in memory.
    /// </summary>
    public async Task InitializeAsync()
    {
        if (_isInitialized) return;
        // The flag is set before the first await, so a second call made while the first still
        // reads storage returns at once, before the restore ends.
        _isInitialized = true;
        try
        {
            var stored = await SecureStorage.GetAsync(SecureStorageSessionKey);
            if (!string.IsNullOrEmpty(stored))
            {
                var saved = JsonConvert.DeserializeObject<StoredSession>(stored);
                _session = saved?.Session;
                // If the stored text deserializes to null, the session stays null and the expiry
                // stays at MinValue.
                _accessTokenExpiresAt = saved?.AccessTokenExpiresAt ?? DateTimeOffset.MinValue;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to restore the session");
        }
    }

    public Task<(bool success, string error)> LoginAsync(string email, string password)
    {
        return SendAuthAsync("api/auth/login", new LoginRequestDto
        {
            Email = email,
            Password = password,
            DeviceInfo = GetDeviceInfo()
        });
    }

    public Task<(bool success, string error)> RegisterAsync(string firstName, string lastName, string email,
        string password, string? phone = null)
    {
        return SendAuthAsync("api/auth/register", new RegisterRequestDto
        {
            FirstName = firstName,
            LastName = lastName,
            Email = email,
            Password = password,
            Phone = phone,
            DeviceInfo = GetDeviceInfo()
        });
    }

    public async Task LogoutAsync()
    {
        var refreshToken = _session?.RefreshToken;
        ClearSession();
        // The token is read before ClearSession nulls the session. The local sign-out happens even
        // with no token to send or a failed server call.
        if (refreshToken == null) return;
        try
        {
            using var client = CreateClient();
            await client.PostAsJsonAsync("api/auth/logout", new RefreshTokenRequestDto { RefreshToken = refreshToken });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Logout request failed");
        }
    }

    /// <summary>
    /// Returns a valid access token, refreshing it when it has expired; null when signed out or
    /// when the server cannot refresh it.
    /// </summary>
    public async Task<string?> GetAccessTokenAsync()
    {
        if (_session == null) return null;
        // With the 30-second margin, a token expiring at 12:00:00 is returned as is at 11:59:20,
        // since 11:59:50 is earlier. At 11:59:31 the sum 12:00:01 is not earlier, so a refresh
        // starts.
        if (DateTimeOffset.UtcNow + ExpiryMargin < _accessTokenExpiresAt) return _session.AccessToken;

        await _refreshLock.WaitAsync();
        try
        {
            // Checked again under the lock: a caller that waited while another refreshed finds a
            // fresh expiry and sends no second request.
            if (_session != null && DateTimeOffset.UtcNow + ExpiryMargin >= _accessTokenExpiresAt)
            {
                await RefreshAsync(_session.RefreshToken);
            }
            // After a failed refresh, the old token is still returned until it has truly expired,
            // ignoring the margin. After a 401 the session is null, and so is the result.
            return DateTimeOffset.UtcNow < _accessTokenExpiresAt ? _session?.AccessToken : null;
        }
        finally
        {
            _refreshLock.Release();
        }
    }

    public async Task<bool> EnsureAuthenticatedAsync()
    {
        return await GetAccessTokenAsync() != null;
    }

    public async Task<HttpClient> GetAuthenticatedHttpClientAsync()
    {
        var token = await GetAccessTokenAsync();
        // Without a token the client carries no Authorization header; the caller owns the returned
        // client.
        var client = CreateClient();
        if (token != null)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }
        return client;
    }

    private async Task RefreshAsync(string refreshToken)
    {
        try
        {
            using var client = CreateClient();
            var response = await client.PostAsJsonAsync("api/auth/refresh",
                new RefreshTokenRequestDto { RefreshToken = refreshToken, DeviceInfo = GetDeviceInfo() });
            // Statuses other than success and 401 change nothing, and a successful refresh raises
            // no state event.
            if (response.IsSuccessStatusCode)
            {
                // A null body makes SaveSessionAsync throw, which the catch below logs; the old
                // session then stays.
                await SaveSessionAsync(await response.Content.ReadFromJsonAsync<AuthResponseDto>());
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // The refresh token was revoked or has expired: the user must sign in again.
                _logger.LogInformation("Refresh token rejected, signing out");
                ClearSession();
            }
        }
        catch (Exception ex)
        {
            // The server is out of reach: the session stays for the next try.
            _logger.LogError(ex, "Token refresh failed");
        }
    }

    private async Task<(bool success, string error)> SendAuthAsync<T>(string uri, T request)
    {
        try
        {
            using var client = CreateClient();
            var response = await client.PostAsJsonAsync(uri, request);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // For example, a 500 with an empty body yields "Ошибка сервера: 500".
                return (false, ReadMessage(body) ?? $"Ошибка сервера: {(int)response.StatusCode}");
            }

            // A null reply makes SaveSessionAsync throw. The catch turns that into the
            // unreachable-server message, and no event is raised.
            await SaveSessionAsync(JsonConvert.DeserializeObject<AuthResponseDto>(body));
            AuthenticationStateChanged(this, true);
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Auth request {Uri} failed", uri);
            return (false, "Сервер недоступен");
        }
    }

    private async Task SaveSessionAsync(AuthResponseDto? session)
    {
        _session = session ?? throw new InvalidOperationException("Empty auth response");
        // Expiry is counted from when the reply is handled on this device. ExpiresIn 900 means the
        // token counts as valid for 15 minutes from now, less the margin.
        _accessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(session.ExpiresIn);
        // The absolute expiry is saved with the session so a restored session knows whether its
        // token is still usable.
        await SecureStorage.SetAsync(SecureStorageSessionKey, JsonConvert.SerializeObject(
            new StoredSession { Session = session, AccessTokenExpiresAt = _accessTokenExpiresAt }));
    }

    private void ClearSession()
    {
        var wasAuthenticated = _session != null;
        _session = null;
        _accessTokenExpiresAt = DateTimeOffset.MinValue;
        SecureStorage.Remove(SecureStorageSessionKey);
        // The event fires only on a real sign-out, not when an already empty session is cleared
        // again.
        if (wasAuthenticated)
        {
            AuthenticationStateChanged(this, false);
        }
    }

    private HttpClient CreateClient()
    {
        var client = _httpClientFactory.CreateClient();
        client.BaseAddress = new Uri(SignalRSyncService.UriServer);
        return client;
    }

    private static string? ReadMessage(string body)
    {
        try
        {
            // JSON without a message gives null, so the caller falls back to the status code. Text
            // that does not parse becomes the message unless it is blank.
            return JObject.Parse(body)["message"]?.ToString();
        }
        catch (JsonException)
        {
            return string.IsNullOrWhiteSpace(body) ? null : body;
        }
    }

    private static string GetDeviceInfo() => $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}, Android {DeviceInfo.VersionString}";

    private class StoredSession
    {
        public AuthResponseDto? Session { get; set; }
        public DateTimeOffset AccessTokenExpiresAt { get; set; }
    }
}
