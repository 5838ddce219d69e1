/*
 * Lets System.Text.Json serializers write property names in snake_case by delegating to
 * ToSnakeCase, through one shared Instance.
 */
using System.Text.Json;

namespace EVBERO.CommissionEngine.Administration.Web.Helper
{
    internal class SnakeCaseNamingPolicy : JsonNamingPolicy
    {
        public override string ConvertName(string name) => name.ToSnakeCase();

        public static SnakeCaseNamingPolicy Instance { get; } = new SnakeCaseNamingPolicy();
    }
}
