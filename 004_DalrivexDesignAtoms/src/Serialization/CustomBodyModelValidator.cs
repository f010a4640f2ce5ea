/*
 * Web API body validation skips any type assignable to ModelComponent and otherwise validates as
 * the default validator does.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Web.Http.Validation;

namespace Dalrivex.DesignAtoms.Serialization
{
	public class CustomBodyModelValidator : DefaultBodyModelValidator
	{
		public override bool ShouldValidateType(Type type)
		{
			return !typeof(ModelComponent).IsAssignableFrom(type);
		}
	}
}
