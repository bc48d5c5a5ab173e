// The host's part, as Unity plays it: a scene "Main" holding one object with the project's Specs, loaded.
using UnityEngine;

// The scene must be registered before LoadLevel, which looks it up by name.
Application.scenes["Main"] = () => new GameObject("Specs", new Specs());
Application.LoadLevel("Main");
