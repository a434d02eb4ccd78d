using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

// Sobre de respuesta del servidor: { success, data, error } (API_CONTRACT.md).
public class ApiEnvelope<T>
{
    /// <summary>
    /// Success mirrors the server's flag independently of the HTTP status code.
    /// </summary>
    [JsonProperty("success")] public bool Success { get; set; }
    [JsonProperty("data")] public T? Data { get; set; }
    [JsonProperty("error")] public string? Error { get; set; }
}

// Una respuesta del servidor: código de estado, cuerpo y mensaje de error.
public record ApiResult(int StatusCode, string? Body, string? Error)
{
    // StatusCode 0 es el sentinela de error de red/timeout.
    public bool IsSuccess => StatusCode is >= 200 and < 300;

    // Errores donde reintentar tiene sentido: sin red (0), sesión caída (401),
    // rate limit (429) o error del servidor (5xx). Un 4xx es una respuesta definitiva.
    public bool IsRetryable => StatusCode switch
    {
        0 => true,
        401 => true,
        429 => true,
        >= 500 => true,
        _ => false
    };
}
