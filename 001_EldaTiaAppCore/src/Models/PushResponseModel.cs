/*
 * Reads the reply to a push call. After the base Init, a 200 OK body is deserialized into
 * ServiceResponse. That object holds an overall Success flag, one Entity per row with its key, id,
 * state, server action and error text, and an optional exception. ToString renders all of it as
 * multi-line text, one block per row.
 */
using EldaTia.App.Core.DataModels;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EldaTia.App.Core.Models
{
    [System.Diagnostics.DebuggerStepThrough]
    public class PushResponseModel : ResponseBaseModel
    {
        /// <summary>
        /// Starts as an empty response with Success false, so ToString has data to print even when
        /// Init parsed no body.
        /// </summary>
        public ServiceResponse ApiServiceResponse { get; set; } = new ServiceResponse();

        /// <summary>
        /// Any other status keeps the default ServiceResponse, so Success stays false.
        /// </summary>
        public override void Init(RestResponse restResponse)
        {
            base.Init(restResponse);

            if (this.HttpStatusCode == System.Net.HttpStatusCode.OK)
            {
                ApiServiceResponse = JsonConvert.DeserializeObject<ServiceResponse>(RestResponse.Content);
            }
        }

        /// <summary>
        /// Prints the header lines, then each row's own ToString, then the exception if there is
        /// one.
        /// </summary>
        public override string ToString()
        {
            var sb = $"HttpStatusCode: {this.HttpStatusCode}\n" +
               $"Success: {this.ApiServiceResponse.Success}\n";
            foreach (var entity in this.ApiServiceResponse.Entities)
            {
                sb += entity.ToString() + "\n";
            }
            if (this.ApiServiceResponse.Ex != null)
                sb += $"Ex: {this.ApiServiceResponse.Ex.ToString()}";
            return sb;
        }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public class ServiceResponse
        {
            /// <summary>
            /// Defaults to false, so a body that omits Success reads as a failure.
            /// </summary>
            public bool Success { get; set; } = false;
            public List<Entity> Entities { get; set; } = new List<Entity>();
            public Exception Ex { get; set; }

            public class Entity
            {
                public string Key { get; set; }
                public string Id { get; set; }
                public string RowErrorMessage { get; set; } = "";
                /// <summary>
                /// The raw integer from the response. RowStateValue is its RowStateEnum view.
                /// </summary>
                public int RowState { get; set; }
                public int RowServerAction { get; set; }
                /// <summary>
                /// C# accepts any int in this cast, so a value with no named member still yields a
                /// result and prints as its number.
                /// </summary>
                public RowStateEnum? RowStateValue
                {
                    get
                    {
                        RowStateEnum? stateEnum = null;
                        try
                        {
                            stateEnum = (RowStateEnum?)RowState;
                            return stateEnum;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }

                /// <summary>
                /// Key and Id always appear and RowState appears by name. The error message appears
                /// only when non-empty. The server action appears only when RowServerAction is
                /// above zero, so a value of 0 adds no line.
                /// </summary>
                public override string ToString()
                {
                    var sb = $"Key: {this.Key}\n" +
                        $"Id: {this.Id}\n";
                    if (RowStateValue.HasValue)
                        sb += $"RowState: {this.RowStateValue.Value.ToString()}\n";
                    else
                        sb += $"RowState INVALID VALUE: {this.RowState}\n";
                    if (!string.IsNullOrEmpty(this.RowErrorMessage))
                        sb += $"RowErrorMessage: {this.RowErrorMessage}\n";

                    if (this.RowServerAction > 0)
                    {
                        try
                        {
                            RowServerAction serverAction = (RowServerAction)this.RowServerAction;
                            sb += $"RowServerAction: {serverAction.ToString()}\n";
                        }
                        catch (Exception)
                        {
                            sb += $"RowServerAction INVALID VALUE: {this.RowServerAction}\n";
                        }
                    }

                    return sb;
                }
            }
        }
    }
}
