// Stand-in for the app's back-end: accounts with hashed passwords, access and refresh tokens.
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using CaltaLix.Dtos;
using CaltaLix.Models.Auth;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace Server;

public class Account
{
    public int Id { get; set; }
    public string Email { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string? Phone { get; set; }
    public string PasswordHash { get; set; } = "";
    public string Salt { get; set; } = "";
}

/// <summary>
/// Accounts and refresh tokens are kept in a file of the data folder; access tokens live in memory,
/// for AccessTokenLifetime.
/// </summary>
public class Accounts(ServerData data)
{
    class Store
    {
        public List<Account> Accounts { get; set; } = new();
        public List<RefreshToken> RefreshTokens { get; set; } = new();
    }

    readonly object _lock = new();
    readonly Dictionary<string, (int userId, DateTimeOffset expiresAt)> _accessTokens = new();
    Store? _store;

    public static TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromSeconds(
        int.TryParse(Environment.GetEnvironmentVariable("DORDEVIK_ACCESS_TOKEN_SECONDS"), out var seconds) ? seconds : 900);

    string FilePath => Path.Combine(data.Root, "accounts.json");

    public (AuthResponseDto? response, string? error) Register(RegisterRequestDto request, string? ip)
    {
        if (string.IsNullOrWhiteSpace(request.FirstName) || string.IsNullOrWhiteSpace(request.LastName) ||
            string.IsNullOrWhiteSpace(request.Password) || !new System.ComponentModel.DataAnnotations.EmailAddressAttribute().IsValid(request.Email))
        {
            return (null, "Заполните имя, фамилию, e-mail и пароль");
        }

        lock (_lock)
        {
            var store = Load();
            var email = request.Email.Trim().ToLowerInvariant();
            if (store.Accounts.Any(z => z.Email == email))
            {
                return (null, "Пользователь с таким e-mail уже зарегистрирован");
            }

            var salt = RandomNumberGenerator.GetBytes(16);
            var account = new Account
            {
                Id = store.Accounts.Count == 0 ? 1 : store.Accounts.Max(z => z.Id) + 1,
                Email = email,
                FirstName = request.FirstName.Trim(),
                LastName = request.LastName.Trim(),
                Phone = request.Phone,
                Salt = Convert.ToBase64String(salt),
                PasswordHash = Hash(request.Password, salt)
            };
            store.Accounts.Add(account);
            return (Issue(store, account, request.DeviceInfo, ip), null);
        }
    }

    public AuthResponseDto? Login(LoginRequestDto request, string? ip)
    {
        lock (_lock)
        {
            var store = Load();
            var account = store.Accounts.FirstOrDefault(z => z.Email == request.Email?.Trim().ToLowerInvariant());
            if (account == null || !CryptographicOperations.FixedTimeEquals(
                    Convert.FromBase64String(Hash(request.Password ?? "", Convert.FromBase64String(account.Salt))),
                    Convert.FromBase64String(account.PasswordHash)))
            {
                return null;
            }
            return Issue(store, account, request.DeviceInfo, ip);
        }
    }

    /// <summary>
    /// An active refresh token is replaced by a new one; a used, revoked or expired one is refused.
    /// </summary>
    public AuthResponseDto? Refresh(RefreshTokenRequestDto request, string? ip)
    {
        lock (_lock)
        {
            var store = Load();
            var token = store.RefreshTokens.FirstOrDefault(z => z.Token == request.RefreshToken);
            var account = store.Accounts.FirstOrDefault(z => z.Id == token?.UserId);
            if (token == null || !token.IsActive || account == null) return null;

            var response = Issue(store, account, request.DeviceInfo ?? token.DeviceInfo, ip);
            token.RevokedAt = DateTimeOffset.UtcNow;
            token.RevokedByIp = ip;
            token.ReplacedByToken = response.RefreshToken;
            Save(store);
            return response;
        }
    }

    public void Logout(RefreshTokenRequestDto request, string? ip)
    {
        lock (_lock)
        {
            var store = Load();
            var token = store.RefreshTokens.FirstOrDefault(z => z.Token == request.RefreshToken);
            if (token is not { IsActive: true }) return;
            token.RevokedAt = DateTimeOffset.UtcNow;
            token.RevokedByIp = ip;
            Save(store);
        }
    }

    public Account? FindByAccessToken(string accessToken)
    {
        lock (_lock)
        {
            if (!_accessTokens.TryGetValue(accessToken, out var entry)) return null;
            if (entry.expiresAt <= DateTimeOffset.UtcNow)
            {
                _accessTokens.Remove(accessToken);
                return null;
            }
            return Load().Accounts.FirstOrDefault(z => z.Id == entry.userId);
        }
    }

    public Account? Find(int userId)
    {
        lock (_lock) return Load().Accounts.FirstOrDefault(z => z.Id == userId);
    }

    AuthResponseDto Issue(Store store, Account account, string? deviceInfo, string? ip)
    {
        var now = DateTimeOffset.UtcNow;
        var accessToken = NewToken();
        _accessTokens[accessToken] = (account.Id, now + AccessTokenLifetime);
        var refreshToken = new RefreshToken
        {
            UserId = account.Id,
            Token = NewToken(),
            CreatedAt = now,
            ExpiresAt = now.AddDays(30),
            CreatedByIp = ip,
            DeviceInfo = deviceInfo
        };
        store.RefreshTokens.Add(refreshToken);
        Save(store);
        return new AuthResponseDto
        {
            UserId = account.Id,
            Email = account.Email,
            FirstName = account.FirstName,
            LastName = account.LastName,
            Role = "User",
            AccessToken = accessToken,
            RefreshToken = refreshToken.Token,
            ExpiresIn = (long)AccessTokenLifetime.TotalSeconds
        };
    }

    Store Load() => _store ??= File.Exists(FilePath)
        ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store()
        : new Store();

    void Save(Store store) => File.WriteAllText(FilePath, JsonSerializer.Serialize(store));

    static string Hash(string password, byte[] salt) =>
        Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32));

    static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
        .Replace('+', '-').Replace('/', '_').TrimEnd('=');
}

/// <summary>
/// Bearer tokens from the Authorization header, or from access_token in the query for the hub's
/// WebSocket, as SignalR sends them.
/// </summary>
public class BearerHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
    UrlEncoder encoder, Accounts accounts) : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string Scheme = "Bearer";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string? token = null;
        var header = Request.Headers.Authorization.ToString();
        if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            token = header["Bearer ".Length..].Trim();
        else if (Request.Path.StartsWithSegments("/hubs"))
            token = Request.Query["access_token"];

        if (string.IsNullOrEmpty(token)) return Task.FromResult(AuthenticateResult.NoResult());
        var account = accounts.FindByAccessToken(token);
        if (account == null) return Task.FromResult(AuthenticateResult.Fail("Invalid or expired token"));

        var identity = new ClaimsIdentity(new[]
        {
            new Claim(ClaimTypes.NameIdentifier, account.Id.ToString()),
            new Claim(ClaimTypes.Email, account.Email)
        }, Scheme);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme)));
    }
}
