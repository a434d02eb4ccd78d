namespace HabitTrack.Desktop.Models
{
    /// <summary>Respuesta de la API: código HTTP (0 = sin conexión), cuerpo y mensaje de error.</summary>
    public record ApiResult(int StatusCode, string Body, string? Error)
    {
        /// <summary>
        /// Only 2xx statuses count as success; a 3xx is returned as a failure.
        /// </summary>
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        /// <summary>Fallos temporales: conviene reintentar más tarde en lugar de descartar el cambio.</summary>
        public bool IsRetryable => StatusCode == 0 || StatusCode == 401 || StatusCode == 429 || StatusCode >= 500;
    }
}
