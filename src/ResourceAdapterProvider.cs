/*
 * Registers one resource-to-adapter pairing, so the resource system wraps each GMShader resource
 * in a GMShaderAdapter.
 */
using System;
using System.Collections.Generic;
using SolbeTec.Resources;

public class ResourceAdapterProvider : SolbeTec.Resources.IProvideResourceAdapters
{
  public IEnumerable<Tuple<Type, Type>> ProvidedResourceAdapters()
  {
    return new List<Tuple<Type, Type>>() {
      new Tuple<Type, Type> (typeof (GMShader), typeof (GMShaderAdapter))
    };
  }
}
