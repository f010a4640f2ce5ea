/* Placeholder for the Flash uploader client script (dalrivex.imageuploaderflash.js): the client program is not part of this library. */
