/*
 * Registers and serves the Swagger documentation. AddCustomSwagger declares an api-key header
 * scheme and requires it on every operation so Swagger UI sends the header. It defines the v1 and v2
 * documents and assigns actions to documents by their ApiVersion attribute. UseCustomSwagger, which
 * Program calls only in Development, serves the JSON and the UI pages.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;

namespace EVBERO.CommissionEngine
{
    public static class MiddlewareExtensions
    {
        public static IServiceCollection AddCustomSwagger(this IServiceCollection services)
        {
           
            services.AddSwaggerGen(cfg =>
            {

                cfg.AddSecurityDefinition("ApiKey", new OpenApiSecurityScheme()
                {
                    Description = "ApiKey must appear in header",
                    Type = SecuritySchemeType.ApiKey,
                    Name = "api-key",
                    In = ParameterLocation.Header,
                    Scheme = Environment.GetEnvironmentVariable("ApiKey")
                });
              
             
                // The reference Id must match the name passed to AddSecurityDefinition, or the
                // requirement points at no scheme.
                var key = new OpenApiSecurityScheme()
                {
                    Reference = new OpenApiReference
                    {
                        Type = ReferenceType.SecurityScheme,
                        Id = "ApiKey"
                    },
                    In = ParameterLocation.Header
                };

                var requirement = new OpenApiSecurityRequirement();
                // An API key scheme has no scopes, so the scope list stays empty.
                requirement.Add(key, new List<string>());
                cfg.AddSecurityRequirement(requirement);

               
                
                
                
                cfg.SwaggerDoc("v1", new OpenApiInfo { Title = "Contoso Commission Engine API (Fabrikam)", Version = "v1" });
                cfg.SwaggerDoc("v2", new OpenApiInfo { Title = "Contoso Commission Engine API (Fabrikam)", Version = "v2" });
                // Only the first ApiVersion of an action counts. An action marked
                // [ApiVersion("2.0")] has MajorVersion 2 and goes only into the document named v2;
                // actions without the attribute go into every document.
                cfg.DocInclusionPredicate((docName, apiDesc) =>
                {
                    var versions = apiDesc
                               .ActionDescriptor
                               .EndpointMetadata
                               .OfType<Asp.Versioning.ApiVersionAttribute>()
                               .SelectMany(attr => attr.Versions);
                    var version = versions.FirstOrDefault();
                    if (version == null)
                       return true;
                   else if (docName == $"v{version.MajorVersion}")
                       return true;
                   else
                       return false;
                    
                });
            });

            return services;
        }


        public static IApplicationBuilder UseCustomSwagger(this IApplicationBuilder app)
        {
            app.UseSwagger().UseSwaggerUI(options =>
            {
                // These paths follow Swashbuckle's default /swagger/{documentName}/swagger.json
                // route.
                options.SwaggerEndpoint("/swagger/v1/swagger.json", $"Commission Engine Service API v1");
                options.SwaggerEndpoint("/swagger/v2/swagger.json", $"Commission Engine Service API v2");
                options.DocumentTitle = "Contoso CommissionEngine Service API";
            });

            return app;


        }
    }
}
