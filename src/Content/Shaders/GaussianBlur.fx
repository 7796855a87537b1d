// Placeholder: the shader source is missing; the graphics stand-in draws no 3D.
