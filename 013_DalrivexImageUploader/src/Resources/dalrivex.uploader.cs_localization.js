/* Placeholder for the uploader client localization script (cs). */
