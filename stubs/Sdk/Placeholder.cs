// Stand-ins for outside SDKs: placeholder.
namespace Sdk { }
