/*
 * Internal class with an HTTP request handler field and a buffered formatter field.
 */
using ValmeVan.Domain.Data;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace ValmeVan.Domain.Services
{
  class FakeService
  {
    private WebRequestHandler h;
    private BufferedMediaTypeFormatter f;
  }
}
